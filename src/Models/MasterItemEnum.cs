/*
 * Declares an enum of four values naming the master items.
 */
namespace WeltaRa.Zeta.Models
{
    public enum MasterItemEnum { Home, Purchase, Explore, Rate }
}
