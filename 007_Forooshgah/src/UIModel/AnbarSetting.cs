/*
 * Holds one integer setting, DefaultAnbarId, in a keyless Parameters entity; each set passes the
 * old and new values to OnPropertyChanged.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
	[EntityInfo(Name = "AnbarSetting",HasKey=false)]
	public class AnbarSetting:Parameters
	{
		private int defaultAnbarId ;
		[EntityPropertyInfo(Name="DefaultAnbarId")]
		public int DefaultAnbarId
		{
			get { return defaultAnbarId; }
			set { OnPropertyChanged("DefaultAnbarId" ,defaultAnbarId,defaultAnbarId=value); }
		}
	}
}
