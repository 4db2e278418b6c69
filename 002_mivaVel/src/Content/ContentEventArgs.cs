namespace mivaVel.Content
{
    /// <summary>
    /// Handler for content events. Its data arrives in ContentEventArgs.
    /// </summary>
    public delegate void ContentEventHandler(object sender, ContentEventArgs e);
}
