namespace VisuViewer
{
    //
    // VisuPage request handlers, answered by the host of the page
    //
    public delegate void PageRequestHandler(object sender, PageRequestArgs e);

    public delegate void ImageRequestHandler(object sender, ImageRequestArgs e);

    public delegate void ReadRegisterHandler(object sender, RegisterRequestArgs e);

    public delegate void WriteRegisterHandler(object sender, RegisterRequestArgs e);

    public delegate void ConnectRequestHandler(object sender, ConnectRequestArgs e);
}
