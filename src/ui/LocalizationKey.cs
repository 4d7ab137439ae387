namespace ui
{
    /// <summary>
    /// Entry keys of the game's string table, read through nameof.
    /// </summary>
    public enum LocalizationKey
    {
        t_drop,
        backpack_give,
        backpack_take,
        backpack_drop
    }
}
