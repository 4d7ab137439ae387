/*
 * Kinds of interactive world objects, implicitly numbered from 0 starting at Generic.
 */
namespace world.land.environment.enums
{
    public enum InterObjectType
    {
        Generic,
        OreNode,
        Storage,
        SmelterForge,
        Workbench,
        ConstructionSite,
        Worksite,
        QuestBattery,
        QuestFridge,
        QuestSleep,
    }
}
