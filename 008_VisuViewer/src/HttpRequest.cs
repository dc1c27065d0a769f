using System;

namespace VisuViewer
{
    public enum HttpActions
    {
        None,
        GET,
        HEAD,
        POST,
        PUT,
        DELETE
    }

    /// <summary>
    /// Collects the text of one request until its header ends with an empty line.
    /// </summary>
    public class HttpRequest
    {
        private string Text { get; set; } = "";

        public void Append(string data)
        {
            Text += data;
        }

        public void Delete()
        {
            Text = "";
        }

        public bool Complete => Text.IndexOf("\r\n\r\n") >= 0;

        /// <summary>
        /// The first word of the request line, e.g. GET in "GET /page0.html HTTP/1.1".
        /// </summary>
        public HttpActions Action
        {
            get
            {
                string[] line = Text.Split(' ');

                if (Enum.TryParse(line[0], out HttpActions action))
                    return action;

                return HttpActions.None;
            }
        }

        /// <summary>
        /// The path of the request line without its leading '/', so "/" gives "".
        /// </summary>
        public string GetResource()
        {
            string[] line = Text.Split(' ');

            if (line.Length > 1)
                return Uri.UnescapeDataString(line[1].TrimStart('/'));

            return "";
        }
    }
}
