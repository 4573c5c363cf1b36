/*
 * Bridges a Java queue-navigator class into managed code, in both directions. Managed calls such
 * as OnSkipToNext pack their arguments as JNI values and invoke the Java method through the shared
 * _members table. Java calls into a managed subclass arrive through a static n_ method. Each n_
 * method is exposed by a lazily cached delegate, whose handler name appears in that method's
 * Register attribute. The n_ method resolves the managed peer and its arguments from JNI handles,
 * then calls the managed virtual. Constructors create the Java object first, and
 * TimelineQueueNavigatorInvoker gives a concrete type for wrapping Java instances of this abstract
 * class.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Google.Android.Exoplayer2;
using Android.Support.V4.Media.Session;
using Android.OS;
using Android.Support.V4.Media;


namespace Com.Google.Android.Exoplayer2.Ext.Mediasession
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']"
	[global::Android.Runtime.Register("com/google/android/exoplayer2/ext/mediasession/TimelineQueueNavigator", DoNotGenerateAcw=true)]
	public abstract class TimelineQueueNavigator : global::Java.Lang.Object, global::Com.Google.Android.Exoplayer2.Ext.Mediasession.MediaSessionConnector.IQueueNavigator, global::Com.Google.Android.Exoplayer2.Ext.Mediasession.MediaSessionConnector.ICommandReceiver
	{

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/field[@name='MAX_POSITION_FOR_SEEK_TO_PREVIOUS']"
		[global::Android.Runtime.Register ("MAX_POSITION_FOR_SEEK_TO_PREVIOUS")]
		public const long MaxPositionForSeekToPrevious = (long) 3000;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/field[@name='DEFAULT_MAX_QUEUE_SIZE']"
		[global::Android.Runtime.Register ("DEFAULT_MAX_QUEUE_SIZE")]
		public const int DefaultMaxQueueSize = (int) 10;

		/// <summary>
		/// Holds the constant registered under the Java field name ACTIONS, so callers reach it as
		/// TimelineQueueNavigator.InterfaceConsts.Actions rather than on the class itself.
		/// </summary>
		public static class InterfaceConsts {

			[global::Android.Runtime.Register ("ACTIONS")]
			public const long Actions = (long) 4144;
		}

		/// <summary>
		/// JNI class handle for the Java class, read from the static member table, so it is the
		/// same for every instance.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the base Java.Lang.Object at this type's member table, so method-ID lookups
		/// resolve against this Java class; the invoker overrides it again with its own table.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java class and managed type the base object uses for dispatch; both come from _members,
		/// so they stay consistent with the member table above.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one; transfer tells the base
		/// class whether it takes over the given reference or must keep its own.
		/// </summary>
		protected TimelineQueueNavigator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cache for the callback delegate; it stays null until the handler below is first asked
		/// for, then keeps the single instance reachable for as long as native code may call it.
		/// </summary>
		static Delegate cb_getMediaDescription_Lcom_google_android_exoplayer2_Player_I;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on GetMediaDescription, so renaming it
		/// breaks the Java-to-managed hookup for subclasses that implement that method.
		/// </summary>
		static Delegate GetGetMediaDescription_Lcom_google_android_exoplayer2_Player_IHandler ()
		{
			if (cb_getMediaDescription_Lcom_google_android_exoplayer2_Player_I == null)
				cb_getMediaDescription_Lcom_google_android_exoplayer2_Player_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_L) n_GetMediaDescription_Lcom_google_android_exoplayer2_Player_I);
			return cb_getMediaDescription_Lcom_google_android_exoplayer2_Player_I;
		}

		/// <summary>
		/// Entry point Java calls on a managed subclass. Both handles are read with DoNotTransfer
		/// because the JNI references belong to the caller. The managed result goes back as a new
		/// local reference, which Java then owns.
		/// </summary>
		static IntPtr n_GetMediaDescription_Lcom_google_android_exoplayer2_Player_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetMediaDescription (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for GetSupportedQueueNavigatorActions, created on first request just like
		/// the one above.
		/// </summary>
		static Delegate cb_getSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of GetSupportedQueueNavigatorActions; the cast picks the
		/// marshal delegate whose shape is one object handle in and a long out.
		/// </summary>
		static Delegate GetGetSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_Handler ()
		{
			if (cb_getSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_ == null)
				cb_getSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_J) n_GetSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_);
			return cb_getSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_;
		}

		/// <summary>
		/// Java-side call into a managed override; the long result passes straight back with no
		/// conversion.
		/// </summary>
		static long n_GetSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_ (IntPtr jnienv, IntPtr native__this, IntPtr native_player)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer player = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_player, JniHandleOwnership.DoNotTransfer);
			long __ret = __this.GetSupportedQueueNavigatorActions (player);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='getSupportedQueueNavigatorActions' and count(parameter)=1 and parameter[1][@type='com.google.android.exoplayer2.Player']]"
		[global::Android.Runtime.Register ("getSupportedQueueNavigatorActions", "(Lcom/google/android/exoplayer2/Player;)J", "GetGetSupportedQueueNavigatorActions_Lcom_google_android_exoplayer2_Player_Handler")]
		public virtual unsafe long GetSupportedQueueNavigatorActions (global::Com.Google.Android.Exoplayer2.IPlayer player)
		{
			// The name-plus-JNI-signature key that _members uses to look up and cache the Java
			// method ID; it must match the Register signature exactly.
			const string __id = "getSupportedQueueNavigatorActions.(Lcom/google/android/exoplayer2/Player;)J";
			try {
				// A null player is sent as IntPtr.Zero, which Java sees as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				// For a managed subclass this calls the Java method nonvirtually. A managed
				// override that calls base therefore reaches the Java implementation instead of
				// looping back into itself.
				var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, __args);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for OnCommand, filled on first use.
		/// </summary>
		static Delegate cb_onCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named in OnCommand's Register attribute; its delegate shape is five object
		/// handles in and a bool out.
		/// </summary>
		static Delegate GetOnCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_Handler ()
		{
			if (cb_onCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_ == null)
				cb_onCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLLL_Z) n_OnCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_);
			return cb_onCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_;
		}

		/// <summary>
		/// Unpacks all five arguments from JNI handles without taking ownership, converting the
		/// command to a managed string, then forwards them to the managed OnCommand.
		/// </summary>
		static bool n_OnCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_ (IntPtr jnienv, IntPtr native__this, IntPtr native_player, IntPtr native_controlDispatcher, IntPtr native_command, IntPtr native_extras, IntPtr native_cb)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer player = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_player, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IControlDispatcher> (native_controlDispatcher, JniHandleOwnership.DoNotTransfer);
			string command = JNIEnv.GetString (native_command, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle extras = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_extras, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.ResultReceiver cb = global::Java.Lang.Object.GetObject<global::Android.OS.ResultReceiver> (native_cb, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnCommand (player, controlDispatcher, command, extras, cb);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onCommand' and count(parameter)=5 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='com.google.android.exoplayer2.ControlDispatcher'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='android.os.Bundle'] and parameter[5][@type='android.os.ResultReceiver']]"
		[global::Android.Runtime.Register ("onCommand", "(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;Ljava/lang/String;Landroid/os/Bundle;Landroid/os/ResultReceiver;)Z", "GetOnCommand_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Ljava_lang_String_Landroid_os_Bundle_Landroid_os_ResultReceiver_Handler")]
		public virtual unsafe bool OnCommand (global::Com.Google.Android.Exoplayer2.IPlayer player, global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher, string command, global::Android.OS.Bundle extras, global::Android.OS.ResultReceiver cb)
		{
			// Lookup key for onCommand; it must match the signature in the Register attribute.
			const string __id = "onCommand.(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;Ljava/lang/String;Landroid/os/Bundle;Landroid/os/ResultReceiver;)Z";
			// The command string needs its own local reference, unlike the other arguments, which
			// reuse the handles of existing peers.
			IntPtr native_command = JNIEnv.NewString (command);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				__args [1] = new JniArgumentValue ((controlDispatcher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) controlDispatcher).Handle);
				// Passed as the fresh local reference, not as a managed string.
				__args [2] = new JniArgumentValue (native_command);
				__args [3] = new JniArgumentValue ((extras == null) ? IntPtr.Zero : ((global::Java.Lang.Object) extras).Handle);
				__args [4] = new JniArgumentValue ((cb == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cb).Handle);
				// Virtual call for plain instances, nonvirtual from a managed subclass, so an
				// override that calls base does not recurse.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Frees the string's local reference whether or not the call throws, so repeated
				// commands do not fill the JNI local reference table.
				JNIEnv.DeleteLocalRef (native_command);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onCurrentWindowIndexChanged' and count(parameter)=1 and parameter[1][@type='com.google.android.exoplayer2.Player']]"
		[global::Android.Runtime.Register ("onCurrentWindowIndexChanged", "(Lcom/google/android/exoplayer2/Player;)V", "")]
		public unsafe void OnCurrentWindowIndexChanged (global::Com.Google.Android.Exoplayer2.IPlayer player)
		{
			// This method has no connector in its Register attribute and is not virtual, so no
			// managed override is hooked up. The nonvirtual call always runs this Java class's own
			// implementation, even on a Java subclass.
			const string __id = "onCurrentWindowIndexChanged.(Lcom/google/android/exoplayer2/Player;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null player becomes a Java null reference.
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for OnSkipToNext, created lazily.
		/// </summary>
		static Delegate cb_onSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_;
#pragma warning disable 0169
		/// <summary>
		/// Named in OnSkipToNext's Register attribute; it shares the two-handle, void delegate
		/// shape with OnSkipToPrevious.
		/// </summary>
		static Delegate GetOnSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Handler ()
		{
			if (cb_onSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ == null)
				cb_onSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_);
			return cb_onSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_;
		}

		/// <summary>
		/// Resolves the peer, player and dispatcher from caller-owned handles and runs the managed
		/// override; there is no return value to marshal back.
		/// </summary>
		static void n_OnSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ (IntPtr jnienv, IntPtr native__this, IntPtr native_player, IntPtr native_controlDispatcher)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer player = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_player, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IControlDispatcher> (native_controlDispatcher, JniHandleOwnership.DoNotTransfer);
			__this.OnSkipToNext (player, controlDispatcher);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onSkipToNext' and count(parameter)=2 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='com.google.android.exoplayer2.ControlDispatcher']]"
		[global::Android.Runtime.Register ("onSkipToNext", "(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;)V", "GetOnSkipToNext_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Handler")]
		public virtual unsafe void OnSkipToNext (global::Com.Google.Android.Exoplayer2.IPlayer player, global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher)
		{
			// Lookup key for onSkipToNext, matching its Register signature.
			const string __id = "onSkipToNext.(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				__args [1] = new JniArgumentValue ((controlDispatcher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) controlDispatcher).Handle);
				// Virtual or nonvirtual depending on whether this is a managed subclass, as in the
				// methods above.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for OnSkipToPrevious, created lazily.
		/// </summary>
		static Delegate cb_onSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_;
#pragma warning disable 0169
		/// <summary>
		/// Named in OnSkipToPrevious's Register attribute; it reuses the same two-handle delegate
		/// shape as OnSkipToNext.
		/// </summary>
		static Delegate GetOnSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Handler ()
		{
			if (cb_onSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ == null)
				cb_onSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_);
			return cb_onSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_;
		}

		/// <summary>
		/// Java entry for a managed OnSkipToPrevious override; the arguments are borrowed, not
		/// owned.
		/// </summary>
		static void n_OnSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_ (IntPtr jnienv, IntPtr native__this, IntPtr native_player, IntPtr native_controlDispatcher)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer player = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_player, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IControlDispatcher> (native_controlDispatcher, JniHandleOwnership.DoNotTransfer);
			__this.OnSkipToPrevious (player, controlDispatcher);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onSkipToPrevious' and count(parameter)=2 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='com.google.android.exoplayer2.ControlDispatcher']]"
		[global::Android.Runtime.Register ("onSkipToPrevious", "(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;)V", "GetOnSkipToPrevious_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_Handler")]
		public virtual unsafe void OnSkipToPrevious (global::Com.Google.Android.Exoplayer2.IPlayer player, global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher)
		{
			// Lookup key for onSkipToPrevious.
			const string __id = "onSkipToPrevious.(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				__args [1] = new JniArgumentValue ((controlDispatcher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) controlDispatcher).Handle);
				// Same dispatch rule as OnSkipToNext.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for OnSkipToQueueItem, created lazily.
		/// </summary>
		static Delegate cb_onSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J;
#pragma warning disable 0169
		/// <summary>
		/// Named in OnSkipToQueueItem's Register attribute; its delegate shape is two handles plus
		/// a long, returning void.
		/// </summary>
		static Delegate GetOnSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_JHandler ()
		{
			if (cb_onSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J == null)
				cb_onSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLJ_V) n_OnSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J);
			return cb_onSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J;
		}

		/// <summary>
		/// The queue item id arrives as a plain long, so only the two object arguments need
		/// resolving from handles.
		/// </summary>
		static void n_OnSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_J (IntPtr jnienv, IntPtr native__this, IntPtr native_player, IntPtr native_controlDispatcher, long id)
		{
			global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.Ext.Mediasession.TimelineQueueNavigator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IPlayer player = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IPlayer> (native_player, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Exoplayer2.IControlDispatcher> (native_controlDispatcher, JniHandleOwnership.DoNotTransfer);
			__this.OnSkipToQueueItem (player, controlDispatcher, id);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onSkipToQueueItem' and count(parameter)=3 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='com.google.android.exoplayer2.ControlDispatcher'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("onSkipToQueueItem", "(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;J)V", "GetOnSkipToQueueItem_Lcom_google_android_exoplayer2_Player_Lcom_google_android_exoplayer2_ControlDispatcher_JHandler")]
		public virtual unsafe void OnSkipToQueueItem (global::Com.Google.Android.Exoplayer2.IPlayer player, global::Com.Google.Android.Exoplayer2.IControlDispatcher controlDispatcher, long id)
		{
			// Lookup key for onSkipToQueueItem; the trailing J in the signature is the long id.
			const string __id = "onSkipToQueueItem.(Lcom/google/android/exoplayer2/Player;Lcom/google/android/exoplayer2/ControlDispatcher;J)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				__args [1] = new JniArgumentValue ((controlDispatcher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) controlDispatcher).Handle);
				// A primitive id goes into the argument slot directly, with no handle or null
				// check.
				__args [2] = new JniArgumentValue (id);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='onTimelineChanged' and count(parameter)=1 and parameter[1][@type='com.google.android.exoplayer2.Player']]"
		[global::Android.Runtime.Register ("onTimelineChanged", "(Lcom/google/android/exoplayer2/Player;)V", "")]
		public unsafe void OnTimelineChanged (global::Com.Google.Android.Exoplayer2.IPlayer player)
		{
			// Like OnCurrentWindowIndexChanged, this has no connector and always calls this Java
			// class's own implementation nonvirtually.
			const string __id = "onTimelineChanged.(Lcom/google/android/exoplayer2/Player;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='getMediaDescription' and count(parameter)=2 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("getMediaDescription", "(Lcom/google/android/exoplayer2/Player;I)Landroid/support/v4/media/MediaDescriptionCompat;", "GetGetMediaDescription_Lcom_google_android_exoplayer2_Player_IHandler")]
		public abstract global::Android.Support.V4.Media.MediaDescriptionCompat GetMediaDescription (global::Com.Google.Android.Exoplayer2.IPlayer p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='getActiveQueueItemId' and count(parameter)=1 and parameter[1][@type='com.google.android.exoplayer2.Player']]"
		[global::Android.Runtime.Register ("getActiveQueueItemId", "(Lcom/google/android/exoplayer2/Player;)J", "")]
		public unsafe long GetActiveQueueItemId (global::Com.Google.Android.Exoplayer2.IPlayer player)
		{
			// Another non-overridable method: the nonvirtual call returns the Java class's own
			// long result, whatever any subclass defines.
			const string __id = "getActiveQueueItemId.(Lcom/google/android/exoplayer2/Player;)J";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((player == null) ? IntPtr.Zero : ((global::Java.Lang.Object) player).Handle);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt64Method (__id, this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/constructor[@name='TimelineQueueNavigator' and count(parameter)=1 and parameter[1][@type='android.support.v4.media.session.MediaSessionCompat']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/support/v4/media/session/MediaSessionCompat;)V", "")]
		public unsafe TimelineQueueNavigator (global::Android.Support.V4.Media.Session.MediaSessionCompat mediaSession) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the managed peer is being built for a Java object that
			// already exists; returning here avoids creating a second Java instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null session is sent as a Java null.
				__args [0] = new JniArgumentValue ((mediaSession == null) ? IntPtr.Zero : ((global::Java.Lang.Object) mediaSession).Handle);
				// Passing GetType() lets a managed subclass get an instance of its own Java type,
				// so Java calls to overridden methods reach managed code.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/support/v4/media/session/MediaSessionCompat;)V", GetType (), __args);
				// The handle is stored before the Java constructor runs, so any managed callbacks
				// made during construction can already resolve this object. TransferLocalRef hands
				// the local reference over to the peer.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the same arguments on the instance allocated
				// above.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/support/v4/media/session/MediaSessionCompat;)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/constructor[@name='TimelineQueueNavigator' and count(parameter)=2 and parameter[1][@type='android.support.v4.media.session.MediaSessionCompat'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/support/v4/media/session/MediaSessionCompat;I)V", "")]
		public unsafe TimelineQueueNavigator (global::Android.Support.V4.Media.Session.MediaSessionCompat mediaSession, int maxQueueSize) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the one-argument constructor, for an object that already has a
			// Java instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((mediaSession == null) ? IntPtr.Zero : ((global::Java.Lang.Object) mediaSession).Handle);
				// The queue size is passed through unchanged as a JNI int.
				__args [1] = new JniArgumentValue (maxQueueSize);
				// Same two-phase creation as the one-argument constructor, using the signature
				// that also takes the int.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/support/v4/media/session/MediaSessionCompat;I)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/support/v4/media/session/MediaSessionCompat;I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Static member table keyed on the Java class name. It caches the class and method IDs
		/// shared by every instance, and all the invoke calls above depend on it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/exoplayer2/ext/mediasession/TimelineQueueNavigator", typeof (TimelineQueueNavigator));
	}

	/// <summary>
	/// Concrete subclass used when Java hands over an object of this abstract type that has no
	/// managed subclass. It is registered to the same Java class name so lookups by that name can
	/// find it.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/exoplayer2/ext/mediasession/TimelineQueueNavigator", DoNotGenerateAcw=true)]
	internal class TimelineQueueNavigatorInvoker : TimelineQueueNavigator {

		/// <summary>
		/// Only wraps an existing Java reference; it never creates a Java object.
		/// </summary>
		public TimelineQueueNavigatorInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Separate table, so ManagedPeerType reports the invoker type rather than the abstract
		/// base.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/exoplayer2/ext/mediasession/TimelineQueueNavigator", typeof (TimelineQueueNavigatorInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the invoker's managed type from its own table, consistent with the
		/// JniPeerMembers override above.
		/// </summary>
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.exoplayer2.ext.mediasession']/class[@name='TimelineQueueNavigator']/method[@name='getMediaDescription' and count(parameter)=2 and parameter[1][@type='com.google.android.exoplayer2.Player'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("getMediaDescription", "(Lcom/google/android/exoplayer2/Player;I)Landroid/support/v4/media/MediaDescriptionCompat;", "GetGetMediaDescription_Lcom_google_android_exoplayer2_Player_IHandler")]
		public override unsafe global::Android.Support.V4.Media.MediaDescriptionCompat GetMediaDescription (global::Com.Google.Android.Exoplayer2.IPlayer p0, int p1)
		{
			// Key for the abstract Java method; it must match the Register signature shared with
			// the base declaration.
			const string __id = "getMediaDescription.(Lcom/google/android/exoplayer2/Player;I)Landroid/support/v4/media/MediaDescriptionCompat;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (p1);
			// Always a plain virtual call into Java, because there is no Java implementation in
			// this class that a nonvirtual call could target.
			var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
			// TransferLocalRef gives the returned local reference to the wrapper, so it is
			// released rather than leaked.
			return global::Java.Lang.Object.GetObject<global::Android.Support.V4.Media.MediaDescriptionCompat> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

	}
}
