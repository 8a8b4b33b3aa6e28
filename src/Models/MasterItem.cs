/*
 * Model with an icon name, a MasterItemEnum value and display text, on top of the inherited id and
 * timestamps.
 */
namespace WeltaRa.Zeta.Models
{
    public class MasterItem : BaseDataObject
    {
        public string Icon { get; set; }
        public MasterItemEnum Name { get; set; }
        public string Text { get; set; }
    }
}
