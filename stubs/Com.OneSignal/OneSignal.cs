// Stand-in for the Com.OneSignal package (not served here): OneSignal.Current keeps the handler
// given at init and the external user id; Notify hands a push notification, typed as JSON, to it.
using System.Collections.Generic;
using System.Text.Json;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
    public class OneSignal : IOneSignal
    {
        private static NotificationReceived _received;

        public static IOneSignal Current { get; } = new OneSignal();

        /// <summary>The app id given to StartInit once EndInit ran, else null.</summary>
        public static string AppId { get; private set; }

        /// <summary>The last external user id set.</summary>
        public static string ExternalUserId { get; private set; }

        public OneSignalBuilder StartInit(string appId) => new OneSignalBuilder(appId, builder =>
        {
            AppId = builder.AppId;
            _received = builder.Received;
        });

        public void SetExternalUserId(string externalId) => ExternalUserId = externalId;

        /// <summary>
        /// Hands a push notification to the handler given at init, on the calling thread. The JSON
        /// is {"title": .., "body": .., "additionalData": {..}}; additionalData values that are
        /// objects or arrays are handed on as their JSON text. Returns false when no handler is
        /// set yet (init has not run), and the notification is then dropped.
        /// </summary>
        public static bool Notify(string json)
        {
            var handler = _received;
            if (handler == null)
                return false;

            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            var payload = new OSNotificationPayload
            {
                title = root.TryGetProperty("title", out var title) ? title.GetString() : null,
                body = root.TryGetProperty("body", out var body) ? body.GetString() : null,
                additionalData = new Dictionary<string, object>()
            };
            if (root.TryGetProperty("additionalData", out var data) && data.ValueKind == JsonValueKind.Object)
                foreach (var property in data.EnumerateObject())
                    payload.additionalData[property.Name] = ToValue(property.Value);

            handler(new OSNotification { payload = payload });
            return true;
        }

        private static object ToValue(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.String => value.GetString(),
            JsonValueKind.Number => value.TryGetInt64(out long whole) ? (object)whole : value.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null => null,
            _ => value.GetRawText()
        };
    }
}
