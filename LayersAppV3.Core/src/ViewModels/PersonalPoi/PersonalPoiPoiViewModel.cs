using LayersAppV3.Core.Bindables;

namespace LayersAppV3.Core.ViewModels.PersonalPoi
{
    /// <summary>
    /// The map pin of a personal message: one image per kind of message (new, read, sent), drawn
    /// larger while the pin is selected.
    /// </summary>
    public class PersonalPoiPoiViewModel : BaseViewModel
    {
        public double HeightIcon { get; }
        public double WidthIcon { get; }
        public string ImageName { get; }

        public PersonalPoiPoiViewModel(bool selected, MessagePoiType messagePoiType)
        {
            HeightIcon = selected ? 60 : 40;
            WidthIcon = selected ? 50 : 34;

            var kind = messagePoiType switch
            {
                MessagePoiType.NewMessage => "new",
                MessagePoiType.Read => "read",
                _ => "sent"
            };
            ImageName = $"pin_message_{kind}{(selected ? "_selected" : "")}.png";
        }
    }
}
