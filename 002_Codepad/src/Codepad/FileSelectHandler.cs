/*
 * Public handler type for events that carry a FilePosEventArgs payload.
 */
using System;

namespace Codepad {

  public delegate void FileSelectHandler(Object sender, FilePosEventArgs e);

}
