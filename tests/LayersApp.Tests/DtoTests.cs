/*
 * Checks two contracts of the shared data classes. Reply envelopes set their status when they are
 * built. Template kinds read from JSON compare equal under the app's other names, because enum
 * members with one value are the same value.
 */
using LayersDTO;
using LayersDTO.Templating;
using Newtonsoft.Json;
using Xunit;

namespace LayersApp.Tests
{
    public class DtoTests
    {
        [Fact]
        public void ReplyEnvelopesCarryTheirStatus()
        {
            Assert.Equal(CustomStatusCode.Ok, new ResponseMessage<Layer>(new Layer()).StatusCode);
            Assert.Equal(CustomStatusCode.Failed, new BadResponseMessage("t", "m").StatusCode);
        }

        [Fact]
        public void TemplateKindsReadTheSameUnderTheAppsNames()
        {
            // The kind is written as its number, so reading it back yields a value equal to every
            // alias that shares that number.
            var template = JsonConvert.DeserializeObject<BaseTemplate>("{\"TemplateId\":" + (int)TemplateId.PhotoAssignmentId + "}");
            Assert.Equal(TemplateId.ImageAssignment, template.TemplateId);
            Assert.Equal(TemplateId.MultiplePhotoQuestion, new ImageAssignmentTemplate().TemplateId);
            Assert.Equal(TemplateId.Text, new TextTemplate().TemplateId);
        }
    }
}
