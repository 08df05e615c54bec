/*
 * Holds one string setting, AllowedAnbars, mapped under the lowercase name allowedAnbars; each set
 * reports old and new values through OnPropertyChanged.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
	[EntityInfo(Name = "AllowedAnbarsSetting",HasKey=false)]
	public class AllowedAnbarsSetting:Parameters
	{
		private string allowedAnbars ;
		[EntityPropertyInfo(Name="allowedAnbars")]
		public string AllowedAnbars
		{
			get { return allowedAnbars; }
			set { OnPropertyChanged("AllowedAnbars" ,allowedAnbars,allowedAnbars=value); }
		}
	}
}
