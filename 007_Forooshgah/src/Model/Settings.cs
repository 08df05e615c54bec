using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "DorehMaliUserSettings", HasKey = false)]
    public class DorehMaliUserSettings : Parameters
    {
        int _dorehMaliJari;
        [EntityPropertyInfo(Name = "DorehMaliJari")]
        public int DorehMaliJari { get => _dorehMaliJari; set => OnPropertyChanged("DorehMaliJari", _dorehMaliJari, _dorehMaliJari = value); }
    }

    [EntityInfo(Name = "ShobehSetting", HasKey = false)]
    public class ShobehSetting : Parameters
    {
        int _shobehJari;
        string _allowedShoab;
        [EntityPropertyInfo(Name = "ShobehJari")]
        public int ShobehJari { get => _shobehJari; set => OnPropertyChanged("ShobehJari", _shobehJari, _shobehJari = value); }
        [EntityPropertyInfo(Name = "AllowedShoab")]
        public string AllowedShoab { get => _allowedShoab; set => OnPropertyChanged("AllowedShoab", _allowedShoab, _allowedShoab = value); }
    }

    [EntityInfo(Name = "SanadSettings", HasKey = false)]
    public class SanadSettings : Parameters
    {
        bool? _automatic;
        [EntityPropertyInfo(Name = "AutomaticFactorWhenSefareshIsTasviehShodeh")]
        public bool? AutomaticFactorWhenSefareshIsTasviehShodeh { get => _automatic; set => OnPropertyChanged("AutomaticFactorWhenSefareshIsTasviehShodeh", _automatic, _automatic = value); }
    }
}
