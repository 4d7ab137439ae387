namespace world.land.environment.build.data
{
    /// <summary>
    /// The size tier of a building.
    /// </summary>
    public enum BuildingSize
    {
        Small, // 1 кв 1 эн ном
        Medium, // 3 кв 3 эн ном
        Large // 4 кв 5 эн ном
    }
}
