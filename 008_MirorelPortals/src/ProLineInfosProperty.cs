/*
 * Plain data holder with three string properties and no behaviour.
 */
namespace Mirorel.Portals
{
    public class ProLineInfosProperty
    {
        public string Name { get; set; }

        public string Character { get; set; }

        public string No { get; set; }
    }
}
