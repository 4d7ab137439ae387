/*
 * Resource and material kinds with explicit values: Generic is -1, and the rest run from 0 to 15.
 */
namespace world.data
{
    public enum ResMatType
    {
        Generic = -1,
        BasicMineral=0,
        BasicMetalOre=1,
        WaterIce=2,
        BasicMetal=3,
        Water=4,
        BasicResin=5,
        Cement=6,
        BasicWiring=7,
        Glass=8,
        BasicSolarCell=9,
        RecCharger=10,
        RecPortable=11,
        PowerAdapter= 12,
        ChargedRegolith=13,
        FoodPack = 14,
        HealthPack =15
    }
}
