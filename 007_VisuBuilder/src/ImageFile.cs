using System;
using System.IO;
using System.Drawing;

namespace VisuBuilder
{
    class ImageFile : VisuFile
    {
        public Image ImageData {get; set;}
        static int ResourceID {get; set;} = 0;

        /// <summary>
        /// Each image takes the next number from the shared counter when constructed, as pages do.
        /// </summary>
        public ImageFile() : base(ResourceID++) {}

        /// <summary>
        /// The package stores every image as PNG, e.g. FileNum "0" and "logo.bmp" give "image0.png".
        /// </summary>
        public string ResourceName
        {
            get
            {
                return "image" + FileNum + ".png";
            }
        }

        /// <summary>
        /// Any exception while opening or decoding returns false. FileName is only set after the
        /// image has been decoded.
        /// </summary>
        public bool LoadFromFile(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    // The image reads from its stream until saved, so it gets a copy of its own.
                    MemoryStream fileStream = new MemoryStream(File.ReadAllBytes(filename));

                    ImageData = Image.FromStream(fileStream);
                    FileName = filename;
                    return true;
                }
                catch (Exception) {}
            }
            return false;
        }
    }
}
