/*
 * Contract that receives a bool through HasPerson.
 */
namespace world.land.environment.craft.subsys
{
    public interface INeedPerson
    {
        void HasPerson(bool b);
    }
}
