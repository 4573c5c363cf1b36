/*
 * Starts Android's pick activity for email data and sends the result back to a stored callback.
 * OpenContactPicker stores the callback and starts the picker with request code 101.
 * ActivityResult, given that code, reads the email data column from the returned URI and passes
 * that string, or null, to the callback.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using LayersAppV3.Util.Constants;
using Xamarin.Forms;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace LayersAppV3.Droid.Dependency
{
    public class ContactHelper
    {
        struct RequestCodes
        {
            public const int ContactPicker = 101;
        }

        /// <summary>
        /// Only the latest callback is held, so a second OpenContactPicker call replaces it. It is
        /// not cleared after a result, so a later ActivityResult with the same code calls it again.
        /// </summary>
        private static Action<string> _callback;

        public static bool IsMobileIntent(int code)
        {
            return code == RequestCodes.ContactPicker;
        }

        /// <summary>
        /// Through `as` this is null when the Forms context is not a MainActivity, and
        /// StartActivityForResult in OpenContactPicker then throws.
        /// </summary>
        private static Activity CurrentActivity => Xamarin.Forms.Forms.Context as MainActivity;

        public static void ActivityResult(int requestCode, Intent data)
        {
            if (_callback == null) return;

            if (requestCode == RequestCodes.ContactPicker)
            {
                // With null data the callback receives null.
                _callback(data != null ? GetContactFromUri(data.Data) : null);
            }
        }

        private static string GetContactFromUri(Uri contactUri)
        {
            // An empty cursor or any exception during the query both yield null, so callers cannot
            // tell a failed lookup from no email.
            try
            {
                var proj = new[] {ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data};

                var cursor = Xamarin.Forms.Forms.Context.ContentResolver.Query(contactUri, proj, null, null, null);

                if (cursor.MoveToFirst())
                {
                    return cursor.GetString(cursor.GetColumnIndex(proj[0]));
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public static void OpenContactPicker(Action<string> callback)
        {
            _callback = callback;
            var intent = new Intent(Intent.ActionPick);
            intent.SetType(ContactsContract.CommonDataKinds.Email.ContentType);
            CurrentActivity.StartActivityForResult(intent, RequestCodes.ContactPicker);
        }
    }
}
