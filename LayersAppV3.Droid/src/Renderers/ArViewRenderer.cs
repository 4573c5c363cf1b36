/*
 * Shows an Xamarin.Forms ArView on Android through a Sceneform ArFragment, measuring tracked
 * planes every frame and, once enough surface is found and the loaded models match the scene's
 * objects, placing each model at a random spot on an upward-facing plane away from earlier ones.
 * OnElementChanged inflates the layout and registers this renderer for frame updates, and an
 * ArScene property change drops stale nodes and starts asynchronous model loading into
 * _aRenderables, which OnUpdate later reads. Placed nodes are kept in _currentArObjects and
 * _spawnedRendables, and running animations in _animators. Touching a node sends its template id
 * to the forms view's command, and Stop and Dispose unregister the update listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.AR.Core;
using Google.AR.Sceneform;
using Google.AR.Sceneform.Animation;
using Google.AR.Sceneform.Rendering;
using Google.AR.Sceneform.UX;
using Google.AR.Sceneform.Math;
using LayersAppV3.Controls;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Droid.Helpers;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace LayersAppV3.Droid.Renderers
{
	/// <summary>
	/// Implements Scene.IOnUpdateListener so that Sceneform calls OnUpdate each frame once
	/// OnElementChanged has added this renderer as a listener.
	/// </summary>
	public class ArViewRenderer : ViewRenderer, Scene.IOnUpdateListener
	{

		#region Private properties

		/// <summary>
		/// Compared with the device's GlEsVersion string, parsed as a double, in
		/// CheckIsSupportedDeviceOrFinish.
		/// </summary>
		private static readonly double MIN_OPENGL_VERSION = 3.0;
		
		private View _view;

		private ArView _formsView;
		private ArFragment _arFragment;
		/// <summary>
		/// While true, OnUpdate does no work; RemoveAllChildNodes clears it so a new scene can be
		/// placed.
		/// </summary>
		private bool _modelPlaced = false;

		private List<Plane> _allPlanes = new List<Plane>();
		/// <summary>
		/// Keyed by each ArObject's TemplateId and filled by asynchronous Build callbacks, so
		/// entries can appear after SetRenderables returns.
		/// </summary>
		private readonly Dictionary<Guid?, ModelRenderable> _aRenderables = new Dictionary<Guid?, ModelRenderable>();
		/// <summary>
		/// Template ids already placed, so OnUpdate does not place the same model twice.
		/// </summary>
		private readonly List<Guid> _spawnedRendables = new List<Guid>();
		/// <summary>
		/// Placed nodes by template id; each node's Name is the same id as a string, which the
		/// touch and removal code match against scene objects.
		/// </summary>
		private readonly Dictionary<Guid, Node> _currentArObjects = new Dictionary<Guid, Node>();

		private MediaPlayer _audioPlayer;
		private MediaPlayer _musicPlayer;
		private string _musicUrl;

		private double _totalSurface = 0;
		/// <summary>
		/// Stops a frame from starting a scan while a scan is marked as running.
		/// </summary>
		private bool _busy = false;
		private readonly bool _debugEnabled = false;

		private readonly IArLogic _arLogic;
		private readonly List<ArAnimationModel> _animators = new List<ArAnimationModel>();
		/// <summary>
		/// Counts overlap retries for all placements together, as nothing in this class sets it
		/// back to zero.
		/// </summary>
		private int _maxTry = 0;

		private readonly double _miniumumSurface = ArConstants.MiniumScanSurface;

		#endregion

		public ArViewRenderer(Context context) : base(context) {
			_arLogic = (IArLogic)CoreInit.Container.Resolve(typeof(IArLogic));
		}

		#region EventOverrides

		/// <summary>
		/// Sums the area of every plane larger than 2 m², for example 2 x 1.5 = 3 m² counts while 1
		/// x 1.5 = 1.5 m² is skipped, and reports progress as total over the minimum surface, which
		/// can go above 1.
		/// </summary>
		public void OnUpdate(FrameTime p0) {
			if (_modelPlaced) {
				return;
			}

			if (_busy) {
				return;
			}

			_busy = true;
			var planes = _arFragment.ArSceneView.Session.GetAllTrackables(Java.Lang.Class.FromType(typeof(Plane)));

			_totalSurface = 0;
			_allPlanes.Clear();
			foreach (Plane plane in planes) {
				var surface = plane.ExtentX * plane.ExtentZ;
				if (surface > 2) {
					_totalSurface += surface;
					_allPlanes.Add(plane);
				}
			};

			_formsView.UpdateInformationLabel($"Oppervlakte: {_totalSurface}m2");
			_formsView.Progress = (float)(_totalSurface / _miniumumSurface);

			if (_allPlanes.Any() && (_totalSurface >= _miniumumSurface) && _aRenderables.Any()) {

				// Build callbacks arrive at different times, so placement waits until one
				// renderable exists per scene object; _busy is released so the next frame checks
				// again.
				if (_aRenderables.Count != _formsView.ArScene.ArObjects.Count) {
					_busy = false;
					return;
				}

				var renderablesToSpawn = _aRenderables.Keys.Where(key => key.HasValue && !_spawnedRendables.Contains(key.Value));

				foreach (var templateRenderableKey in renderablesToSpawn) {
					RandomSpawn(templateRenderableKey.Value);
				}
				// RandomSpawn sets this to true even when it returns without placing, so it is
				// reset and set again only when every key has been placed, which lets later frames
				// retry any that failed.
				_modelPlaced = false;

				if (!_aRenderables.Keys.Any(key => key.HasValue && !(_spawnedRendables.Contains(key.Value)))) {
					_formsView.ArContentStatus = ArContentStatus.Success;
					_modelPlaced = true;
				}
				
				_busy = false;
				_formsView.ArFeedBackType = ArFeedback.ArApproved;
			}
			else {
				_busy = false;
			}
		}

		/// <summary>
		/// Control is null only on first attach; if the device check fails the modal page is popped
		/// and nothing is set up.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e) {
			base.OnElementChanged(e);

			if (Control == null) {
				var activity = Context as AppCompatActivity;
				if(activity == null) {
					return;
				}
				if (!CheckIsSupportedDeviceOrFinish(activity)) {
					return;
				}

				_formsView = (ArView)Element;
				
				_view = activity.LayoutInflater.Inflate(Resource.Layout.ArLayout,this,false);
				_arFragment = (ArFragment)activity.SupportFragmentManager.FindFragmentById(Resource.Id.ar_fragment);

				SetNativeControl(_view);

				_formsView.InformationLabelVisible(true);
				
				_formsView.StopRequested += Stop;
				// Without the fragment no update listener is added, so OnUpdate never runs.
				if(_arFragment != null) {
					// Hides Sceneform's own plane discovery guidance, as this view shows its own
					// label and progress.
					_arFragment.PlaneDiscoveryController.Hide();
					_arFragment.PlaneDiscoveryController.SetInstructionView(null);
					_arFragment.ArSceneView.Scene.AddOnUpdateListener(this);
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
			base.OnElementPropertyChanged(sender, e);

			// A new scene sets the status to Pending, removes nodes that are no longer in it and
			// loads only the models not yet placed.
			if (e.PropertyName == "ArScene") {
				_formsView.ArContentStatus = ArContentStatus.Pending;
				RemoveAllChildNodes();
				SetRenderables();
			}
		}

		protected override void Dispose(bool disposing) {

			var activity = Context as AppCompatActivity;
			if (activity == null) {
				return;
			}
			if (_arFragment != null) {
				// The listener is removed before the fragment goes, so no frame update reaches
				// this renderer during teardown.
				_arFragment.ArSceneView.Scene.RemoveOnUpdateListener(this);
				activity.SupportFragmentManager.BeginTransaction().Remove(_arFragment).Commit();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region ArCore object functions

		/// <summary>
		/// Nodes whose template id is still referenced by the new scene stay, only restarting their
		/// animation when its index changed; all others are disposed. Removals are gathered and
		/// applied after the loop because a dictionary cannot change while it is being enumerated.
		/// </summary>
		private void RemoveAllChildNodes() {
			var removedNodes = new List<Guid>();
			foreach (var node in _currentArObjects) {
				if (_formsView.ArScene?.ArObjects?.Any(c => c.TemplateIdRef?.ToString() == node.Value?.Name) ?? false) {

					// Check for linked objects with animations
					var arObject = _formsView.ArScene?.ArObjects?.FirstOrDefault(c => c.TemplateIdRef.ToString() == node.Value.Name);
					ArAnimationModel animator = _animators.FirstOrDefault(c => c.TemplateId == arObject?.TemplateIdRef);

					// Keep animations that did not change
					if (arObject == null || arObject.TemplateIdRef == null || animator?.AnimationIndex == arObject.AnimationIndex) {
						continue;
					}
					var activity = Context as AppCompatActivity;
					if (activity == null) {
						return;
					}

					// Stop old animation
					animator?.ModelAnimator.End();
					animator?.ModelAnimator.SetTarget(null);
					animator?.ModelAnimator.Dispose();
					_animators.Remove(animator);

					// The renderable and animator are keyed by TemplateIdRef, while the animation
					// index is read from the object whose TemplateId is given.
					StartAnimationWhenPossible(activity, (Guid)arObject.TemplateIdRef, arObject.TemplateId);
					continue;

				}
				var removedNode = RemoveNode(node);
				if (removedNode.HasValue)
					removedNodes.Add(removedNode.Value);
			}
			removedNodes.ForEach(c => _currentArObjects.Remove(c));
			_modelPlaced = false;
		}


		/// <summary>
		/// Detaches and disposes the node, disposes its animator and forgets its renderable and
		/// placed mark, so a later scene using the same id loads and places it again. It returns
		/// the key instead of removing it from _currentArObjects because callers may be iterating
		/// that dictionary.
		/// </summary>
		private Guid? RemoveNode(KeyValuePair<Guid, Node> node) {

			node.Value.SetParent(null);
			node.Value.Dispose();

			var templateKey = node.Key;

			var hasAnimator = _animators.Any(c => c.TemplateId == templateKey);
			if (hasAnimator) {
				var animatorTemplate = _animators.FirstOrDefault(c => c.TemplateId == templateKey);
				animatorTemplate?.ModelAnimator.Dispose();
				_animators.Remove(animatorTemplate);
			}

			_aRenderables.Remove(templateKey);
			_spawnedRendables.Remove(templateKey);
			return templateKey;
		}

		private void SetRenderables() {
			var activity = Context as AppCompatActivity;
			if (activity == null)
				return;

			try {
				if(_formsView?.ArScene?.ArObjects == null)
					return;

				// Loads objects that have no TemplateIdRef or whose reference is not among the
				// nodes already placed.
				var exampleMudels = _formsView.ArScene.ArObjects.Where(c => !c.TemplateIdRef.HasValue || (c.TemplateIdRef.HasValue && !_currentArObjects.ContainsKey(c.TemplateIdRef.Value))).ToList();

				foreach (var arObject in exampleMudels) {

					ModelRenderable
						.InvokeBuilder()
						.SetSource(
							activity,
							Android.Net.Uri.Parse(arObject.FilePathObject))
						.Build(renderable => {
							// The indexer replaces a renderable already present, for example
							// when the scene is set again before old renderables were removed.
							_aRenderables[arObject.TemplateId] = renderable;
						});
				}
			}
			catch (Exception ex) {
				// Only exceptions thrown while the builders are being set up land here; failures
				// inside the asynchronous build are not caught by this block.
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// Picks a random upward-facing plane larger than 2 m². If that plane is not tracking, it
		/// returns without placing, and as the id is not marked as placed OnUpdate tries again on a
		/// later frame.
		/// </summary>
		private void RandomSpawn(Guid templateId) {
			_modelPlaced = true;
			var planesSortedByUpwardFacing = _allPlanes.Where(c => (c.GetType() == Plane.Type.HorizontalUpwardFacing) && ((c.ExtentX * c.ExtentZ) > 2)).ToList();
			if (!planesSortedByUpwardFacing.Any()) {
				return;
			}
			Random random = new Random();
			var listIndex = random.Next(planesSortedByUpwardFacing.Count());
			var plane = planesSortedByUpwardFacing[listIndex];

			if (plane.TrackingState != TrackingState.Tracking) {
				return;
			}
			try {

				Google.AR.Sceneform.AnchorNode randomAnchorNode = ArHelpFunctions.GenerateRandomCoordinates(plane);
				randomAnchorNode.SetParent(_arFragment.ArSceneView.Scene);
				var isOverLapping = ObjectIsOverlapping(randomAnchorNode);

				// Retries recursively with a new random point until a free spot is found or
				// _maxTry reaches ArConstants.ReTryRandomPosition.
				if (isOverLapping && _maxTry < ArConstants.ReTryRandomPosition) {
					_maxTry += 1;
					RandomSpawn(templateId);
					return;
				}
				if (_currentArObjects.Any()) {
					Analytics.TrackEvent("Retry-Ar", new Dictionary<string, string>()
					{
						{ "MaxTry", _maxTry.ToString() },
						{ "TemplateId", templateId.ToString() }
					});
				}

				if (isOverLapping && _maxTry > ArConstants.ReTryRandomPosition) {
					Xamarin.Forms.Application.Current.MainPage.DisplayAlert("NOPE", "NOT CORRECT", "ok", "no");
					return;
				}

				var newObject = new Node();
				// The name carries the template id so ObjectTouched and RemoveAllChildNodes can
				// link the node back to its scene object.
				newObject.Name = templateId.ToString();
				newObject.SetParent(randomAnchorNode);
				newObject.Touch += ObjectTouched;
				_formsView.ArContentStatus = ArContentStatus.Success;
				// The indexer throws KeyNotFoundException for an id that has no loaded renderable,
				// which the catch below sends to Crashes.
				newObject.Renderable = (Renderable)_aRenderables[templateId];
				_currentArObjects.Add(templateId, newObject);
				_spawnedRendables.Add(templateId);
				_formsView.UpdateInformationLabel($"MaxTry: {_maxTry}");

				var activity = Context as AppCompatActivity;
				if (activity == null)
					return;

				if(_debugEnabled)
					Toast.MakeText(activity, "Object placed", ToastLength.Long)?.Show();

				StartAnimationWhenPossible(activity, templateId, templateId);

			}
			catch (Exception ex) {
				Crashes.TrackError(ex);
			}
		}

		/// <summary>
		/// The index is the object's AnimationIndex when it is above zero and otherwise 0, for
		/// example null or -1 gives 0 and 2 gives 2. Models with no animation data get no animator,
		/// and each started animator is recorded so removal or an index change can stop it.
		/// </summary>
		private void StartAnimationWhenPossible(Activity activity, Guid templateId, Guid animationTemplateId) {
			var currentArObject = _formsView?.ArScene.ArObjects.FirstOrDefault(c => c.TemplateId == animationTemplateId);
			var index = (currentArObject?.AnimationIndex ?? 0) > 0 ? currentArObject.AnimationIndex : 0;

			if (_aRenderables[templateId]?.AnimationDataCount > 0) {
				var animationData = _aRenderables[templateId].GetAnimationData(index.Value);
				if(animationData == null)
					return;

				if(_debugEnabled)
					Toast.MakeText(activity, $"Name : {animationData.Name}, duration: {animationData.DurationMs}", ToastLength.Long)?.Show();

				var modelAnimator = new ModelAnimator(animationData, _aRenderables[templateId]);
				modelAnimator.RepeatCount = 100;
				modelAnimator.Start();

				_animators.Add(new ArAnimationModel() {
					TemplateId = templateId,
					ModelAnimator = modelAnimator,
					AnimationIndex = index
				});
			}
		}

		/// <summary>
		/// Treats both the new anchor and each placed node as a 1.5 x 1.5 square on the ground (X
		/// and Z), given by its top-left and bottom-right corners. For an anchor at X 2, Z 1 the
		/// corners are (1.25, 1.75) and (2.75, 0.25). The first overlap reported by _arLogic ends
		/// the search.
		/// </summary>
		private bool ObjectIsOverlapping(Google.AR.Sceneform.AnchorNode randomAnchorNode) {
			var objectWidth = 1.5;
			var objectHeight = 1.5;

			var pointASpawnPosition = new Point(randomAnchorNode.WorldPosition.X - (objectWidth / 2), randomAnchorNode.WorldPosition.Z + (objectHeight / 2));
			var pointBSpawnPosition = new Point(randomAnchorNode.WorldPosition.X + (objectWidth / 2), randomAnchorNode.WorldPosition.Z - (objectHeight / 2));

			var toReturn = false;

			if (_currentArObjects.Count > 0) {
				foreach (var activeObject in _currentArObjects) {

					var activeObjectWidth = 1.5;
					var activeObjectHeight = 1.5;

					var pointAActiveObject = new Point(activeObject.Value.WorldPosition.X - (activeObjectWidth / 2),
						activeObject.Value.WorldPosition.Z + (activeObjectHeight / 2));
					var pointBActiveObject = new Point(activeObject.Value.WorldPosition.X + (activeObjectWidth / 2),
						activeObject.Value.WorldPosition.Z - (activeObjectHeight / 2));

					if (_arLogic.ObjectsOverlap(pointASpawnPosition, pointBSpawnPosition, pointAActiveObject, pointBActiveObject)) {
						toReturn = true;
						break;
					}
				}
			}


			return toReturn;
		}
		

		/// <summary>
		/// Touches count only while the status is Success. On the main thread, the touched node's
		/// id is matched to a scene object by TemplateId or TemplateIdRef, a pick-up item's node is
		/// removed, and the id and scene id go to ObjectPressedCommand.
		/// </summary>
		private void ObjectTouched(object sender, Node.TouchEventArgs e) {

			_formsView.UpdateInformationLabel("Touched! -" + _formsView.ArContentStatus.ToString());

			if (_formsView.ArContentStatus != ArContentStatus.Success) {
				return;
			}

			var tempId = _currentArObjects.FirstOrDefault(x => x.Value == (Node)sender).Value.Name;

			if (tempId == null) {
				return;
			}

			MainThread.BeginInvokeOnMainThread(() => {

				var removePickUpItem = _formsView.ArScene?.ArObjects?.FirstOrDefault(c => (c.TemplateId.ToString() == tempId || c.TemplateIdRef.ToString() == tempId))?.PickUpItem;
				if (removePickUpItem.GetValueOrDefault()) {
					var currentObjectNode = _currentArObjects.FirstOrDefault(c => c.Key.ToString() == tempId);
					var removedRenderable = RemoveNode(currentObjectNode);

					if (removedRenderable.HasValue) {
						_currentArObjects.Remove(removedRenderable.Value);
					}

					_formsView.ArContentStatus = ArContentStatus.Success;
				}

				_formsView.ArContentStatus = ArContentStatus.Processing;
				_formsView.ObjectPressedCommand.Execute(new TriggerTemplateAction() {
					TemplateId = tempId,
					CurrentSceneId = _formsView?.ArScene?.Id
				});
			});
		}

		#endregion

		/// <summary>
		/// _view is set only after the device check passes, so a failed setup has nothing to stop.
		/// </summary>
		private void Stop(object sender, EventArgs e) {
			if(_view == null) {
				return;
			}

			_audioPlayer?.Stop();
			_musicPlayer?.Stop();
			_arFragment.ArSceneView.Scene.RemoveOnUpdateListener(this);
		}

		private void StopMusic() {
			_musicPlayer?.Stop();
		}

		/// <summary>
		/// Asking for the URL already playing does nothing, so the track is not restarted; on the
		/// first call _musicUrl is null and playback starts.
		/// </summary>
		private void SetMusic(string musicUrl) {
			if (_musicUrl?.Equals(musicUrl) ?? false)
				return;

			_musicUrl = musicUrl;

			var activity = Context as AppCompatActivity;
			if (activity == null) {
				return;
			}

			_musicPlayer?.Stop();
			_musicPlayer = MediaPlayer.Create(activity, Android.Net.Uri.Parse(musicUrl));
			_musicPlayer?.Start();
		}



		/// <summary>
		/// Requires API level 24 and OpenGL ES 3.0 or later; on failure it shows a toast and pops
		/// the modal page.
		/// </summary>
		private static bool CheckIsSupportedDeviceOrFinish(Activity activity) {
			if ((int)Build.VERSION.SdkInt < 24) {
				var toast = Toast.MakeText(activity, "This phone doesn't support AR", ToastLength.Long);
				toast?.Show();

				Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
				return false;
			}

			var openGlVersionString = ((ActivityManager)activity.GetSystemService(Context.ActivityService)).DeviceConfigurationInfo.GlEsVersion;

			// Parsed with the invariant culture so the decimal point is read the same everywhere,
			// for example "3.1" gives 3.1 and passes, while a null string becomes 0 and fails.
			if (double.Parse(openGlVersionString ?? "0", CultureInfo.InvariantCulture) < MIN_OPENGL_VERSION) {
				var toast = Toast.MakeText(activity, "This phone doesn't support AR", ToastLength.Long);
				toast?.Show();

				Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
				return false;
			}

			return true;
		}

	}
}
