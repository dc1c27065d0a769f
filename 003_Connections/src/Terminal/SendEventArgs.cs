/*
 * Event data holding the text to send, built from one character or a string.
 */
using System;

namespace  Terminal {
  class SendEventArgs : EventArgs {
    public String Data;

    public SendEventArgs(char data) {
      Data = data.ToString();
    }

    public SendEventArgs(String data = "") {
      Data = data;
    }
  }
}
