/*
 * Holds the options for laying out printed barcode labels as one keyless Parameters entity: a font
 * size, Role width, height and column count, Role and Lable margins, label sizes, a repeat count,
 * and on/off flags with heights for the name and price lines. Every property follows one pattern:
 * a private field, an EntityPropertyInfo name equal to the property name, and a setter that passes
 * the name, the old value and the new value to OnPropertyChanged. Nothing here checks or relates
 * the values, and until they are loaded or set, numbers are zero and flags are false.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
	[EntityInfo(Name = "BarcodeSetting",HasKey=false)]
	public class BarcodeSetting:Parameters
	{
		/// <summary>
		/// FontSize is the only float here, while the other sizes and margins are double, so
		/// arithmetic that mixes them is done in double.
		/// </summary>
		private float fontSize ;
		[EntityPropertyInfo(Name="FontSize")]
		public float FontSize
		{
			get { return fontSize; }
			// C# evaluates arguments left to right, so the second argument reads the old field
			// value before the third assigns value and yields the new one; swapping those two
			// arguments would report the new value as both old and new.
			set { OnPropertyChanged("FontSize" ,fontSize,fontSize=value); }
		}
		private double roleWidth ;
		[EntityPropertyInfo(Name="RoleWidth")]
		public double RoleWidth
		{
			get { return roleWidth; }
			set { OnPropertyChanged("RoleWidth" ,roleWidth,roleWidth=value); }
		}
		private double roleHeight ;
		[EntityPropertyInfo(Name="RoleHeight")]
		public double RoleHeight
		{
			get { return roleHeight; }
			set { OnPropertyChanged("RoleHeight" ,roleHeight,roleHeight=value); }
		}
		/// <summary>
		/// An int, so the column count is a whole number; zero or a negative value is stored as
		/// given, since nothing here checks it.
		/// </summary>
		private int countOfRoleColumn ;
		[EntityPropertyInfo(Name="CountOfRoleColumn")]
		public int CountOfRoleColumn
		{
			get { return countOfRoleColumn; }
			set { OnPropertyChanged("CountOfRoleColumn" ,countOfRoleColumn,countOfRoleColumn=value); }
		}
		/// <summary>
		/// IsRoli and PrintOnRole are separate flags; setting one never changes the other.
		/// </summary>
		private bool isRoli ;
		[EntityPropertyInfo(Name="IsRoli")]
		public bool IsRoli
		{
			get { return isRoli; }
			set { OnPropertyChanged("IsRoli" ,isRoli,isRoli=value); }
		}
		private bool printOnRole ;
		[EntityPropertyInfo(Name="PrintOnRole")]
		public bool PrintOnRole
		{
			get { return printOnRole; }
			set { OnPropertyChanged("PrintOnRole" ,printOnRole,printOnRole=value); }
		}
		/// <summary>
		/// The four MarginRole properties are independent doubles, and none is derived from another
		/// side or from RoleWidth or RoleHeight.
		/// </summary>
		private double marginRoleTop ;
		[EntityPropertyInfo(Name="MarginRoleTop")]
		public double MarginRoleTop
		{
			get { return marginRoleTop; }
			set { OnPropertyChanged("MarginRoleTop" ,marginRoleTop,marginRoleTop=value); }
		}
		private double marginRoleBottom ;
		[EntityPropertyInfo(Name="MarginRoleBottom")]
		public double MarginRoleBottom
		{
			get { return marginRoleBottom; }
			set { OnPropertyChanged("MarginRoleBottom" ,marginRoleBottom,marginRoleBottom=value); }
		}
		private double marginRoleLeft ;
		[EntityPropertyInfo(Name="MarginRoleLeft")]
		public double MarginRoleLeft
		{
			get { return marginRoleLeft; }
			set { OnPropertyChanged("MarginRoleLeft" ,marginRoleLeft,marginRoleLeft=value); }
		}
		private double marginRoleRight ;
		[EntityPropertyInfo(Name="MarginRoleRight")]
		public double MarginRoleRight
		{
			get { return marginRoleRight; }
			set { OnPropertyChanged("MarginRoleRight" ,marginRoleRight,marginRoleRight=value); }
		}
		private double labelWidth ;
		[EntityPropertyInfo(Name="LabelWidth")]
		public double LabelWidth
		{
			get { return labelWidth; }
			set { OnPropertyChanged("LabelWidth" ,labelWidth,labelWidth=value); }
		}
		private double labelHeight ;
		[EntityPropertyInfo(Name="LabelHeight")]
		public double LabelHeight
		{
			get { return labelHeight; }
			set { OnPropertyChanged("LabelHeight" ,labelHeight,labelHeight=value); }
		}
		/// <summary>
		/// The Name strings spell Lable just as the property names do; any edit to either has to
		/// keep them equal, as every property in this class does.
		/// </summary>
		private double horizontalLableMargin ;
		[EntityPropertyInfo(Name="HorizontalLableMargin")]
		public double HorizontalLableMargin
		{
			get { return horizontalLableMargin; }
			set { OnPropertyChanged("HorizontalLableMargin" ,horizontalLableMargin,horizontalLableMargin=value); }
		}
		private double verticalLableMargin ;
		[EntityPropertyInfo(Name="VerticalLableMargin")]
		public double VerticalLableMargin
		{
			get { return verticalLableMargin; }
			set { OnPropertyChanged("VerticalLableMargin" ,verticalLableMargin,verticalLableMargin=value); }
		}
		private double marginLableTop ;
		[EntityPropertyInfo(Name="MarginLableTop")]
		public double MarginLableTop
		{
			get { return marginLableTop; }
			set { OnPropertyChanged("MarginLableTop" ,marginLableTop,marginLableTop=value); }
		}
		private double marginLableBottom ;
		[EntityPropertyInfo(Name="MarginLableBottom")]
		public double MarginLableBottom
		{
			get { return marginLableBottom; }
			set { OnPropertyChanged("MarginLableBottom" ,marginLableBottom,marginLableBottom=value); }
		}
		private double marginLableLeft ;
		[EntityPropertyInfo(Name="MarginLableLeft")]
		public double MarginLableLeft
		{
			get { return marginLableLeft; }
			set { OnPropertyChanged("MarginLableLeft" ,marginLableLeft,marginLableLeft=value); }
		}
		/// <summary>
		/// CountOfRepeateChap sits between the left and right label margins but is an int count,
		/// not a margin.
		/// </summary>
		private int countOfRepeateChap ;
		[EntityPropertyInfo(Name="CountOfRepeateChap")]
		public int CountOfRepeateChap
		{
			get { return countOfRepeateChap; }
			set { OnPropertyChanged("CountOfRepeateChap" ,countOfRepeateChap,countOfRepeateChap=value); }
		}
		private double marginLableRight ;
		[EntityPropertyInfo(Name="MarginLableRight")]
		public double MarginLableRight
		{
			get { return marginLableRight; }
			set { OnPropertyChanged("MarginLableRight" ,marginLableRight,marginLableRight=value); }
		}
		/// <summary>
		/// EnableKalaName pairs with KalaNameLabelHeight, and EnableKalaPrice with
		/// PriceLabelHeight; each height is stored whether or not its flag is set.
		/// </summary>
		private bool enableKalaName ;
		[EntityPropertyInfo(Name="EnableKalaName")]
		public bool EnableKalaName
		{
			get { return enableKalaName; }
			set { OnPropertyChanged("EnableKalaName" ,enableKalaName,enableKalaName=value); }
		}
		private double kalaNameLabelHeight ;
		[EntityPropertyInfo(Name="KalaNameLabelHeight")]
		public double KalaNameLabelHeight
		{
			get { return kalaNameLabelHeight; }
			set { OnPropertyChanged("KalaNameLabelHeight" ,kalaNameLabelHeight,kalaNameLabelHeight=value); }
		}
		private bool enableKalaPrice ;
		[EntityPropertyInfo(Name="EnableKalaPrice")]
		public bool EnableKalaPrice
		{
			get { return enableKalaPrice; }
			set { OnPropertyChanged("EnableKalaPrice" ,enableKalaPrice,enableKalaPrice=value); }
		}
		private double priceLabelHeight ;
		[EntityPropertyInfo(Name="PriceLabelHeight")]
		public double PriceLabelHeight
		{
			get { return priceLabelHeight; }
			set { OnPropertyChanged("PriceLabelHeight" ,priceLabelHeight,priceLabelHeight=value); }
		}
	}
}
