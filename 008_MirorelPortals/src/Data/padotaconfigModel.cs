/*
 * Holds the OTA configuration for one model and decides whether a device passes: allowota false
 * rejects outright, and otherwise OTASetting.Pass judges the settings.
 */
namespace Mirorel.Portals.Data
{
    public class padotaconfigModel
    {
		public string  model { get; set; }
		public OTASetting[] settings { get; set; }
		public bool? allowota { get; set; }

	    public bool Pass(string sno, string group, int? curnum)
		{
			if (allowota!=null)
			{
				if (!allowota.Value)
				{
					return false;
				}
			}
			return OTASetting.Pass(settings, sno, group, curnum);
		}

		
    }
}
