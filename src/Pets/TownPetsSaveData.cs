/*
 * Empty save data class with only a parameterless constructor.
 */
namespace DRATEREX.Town.Pets
{
    public class TownPetsSaveData
    {
        public TownPetsSaveData()
        {

        }
    }
}
