namespace VisuBuilder
{
    /// <summary>
    /// Chooses whether an item value has no editor or a keypad editor.
    /// </summary>
    public enum  ItemValueEditor
    {
        None,
        Keypad
    }
}
