/*
 * Shower object whose behaviour comes entirely from SaveableObjectStatic, with nothing added.
 */
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaShower : SaveableObjectStatic
    {
    }
}
