/*
 * Chooses the frame that draws a message point of interest from its message type: sent, read or
 * new. The three templates are built once and reused, and the item is cast straight to
 * PoiBindable, so any other item type throws.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Views.PersonalPoi;

using Xamarin.Forms;

namespace LayersAppV3.TemplateSelectors
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _sentMessage;

        private DataTemplate _readMessage;

        private DataTemplate _newMessage;


        public MessageTemplateSelector()
        {
            _sentMessage = new DataTemplate(typeof(SentMessagePoiFrame));
            _readMessage = new DataTemplate(typeof(ReadPoiFrame));
            _newMessage = new DataTemplate(typeof(NewMessagePoiFrame));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var poi = (PoiBindable)item;

            // Any type other than Sent or Read, including unknown values, gets the new-message
            // frame.
            return poi.MessageType switch
            {
                MessagePoiType.Sent => _sentMessage,
                MessagePoiType.Read => _readMessage,
                MessagePoiType.New => _newMessage,
                _ => _newMessage
            };
        }
    }
}
