// Stand-in for the Xamarin.Forms.GoogleMaps.Bindings package (not served here): behaviours that tie a Map to its
// view model: collections mirrored onto the map, the visible region sent back, clicks run as commands, requests served.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    /// <summary>Gives the behaviour the map's binding context, so that its bindings see the page's view model.</summary>
    public abstract class MapBehavior : Behavior<Map>
    {
        protected Map AssociatedObject { get; private set; }

        protected override void OnAttachedTo(Map map)
        {
            base.OnAttachedTo(map);
            AssociatedObject = map;
            BindingContext = map.BindingContext;
            map.BindingContextChanged += OnMapBindingContextChanged;
        }

        protected override void OnDetachingFrom(Map map)
        {
            map.BindingContextChanged -= OnMapBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(map);
        }

        void OnMapBindingContextChanged(object sender, EventArgs e) => BindingContext = AssociatedObject.BindingContext;
    }

    /// <summary>Keeps a map collection equal to a view-model collection.</summary>
    sealed class CollectionMirror<T>
    {
        ObservableCollection<T> _source;
        IList<T> _target;

        public void SetSource(ObservableCollection<T> source)
        {
            if (_source != null) _source.CollectionChanged -= Sync;
            _source = source;
            if (_source != null) _source.CollectionChanged += Sync;
            Sync(null, null);
        }

        public void SetTarget(IList<T> target)
        {
            _target = target;
            Sync(null, null);
        }

        void Sync(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_target == null) return;
            _target.Clear();
            foreach (var item in _source?.ToList() ?? new List<T>()) _target.Add(item);
        }
    }

    public sealed class BindingPinsBehavior : MapBehavior
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(ObservableCollection<Pin>), typeof(BindingPinsBehavior), null,
            propertyChanged: (b, o, n) => ((BindingPinsBehavior)b)._mirror.SetSource((ObservableCollection<Pin>)n));

        readonly CollectionMirror<Pin> _mirror = new CollectionMirror<Pin>();

        public ObservableCollection<Pin> Value { get => (ObservableCollection<Pin>)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttachedTo(Map map) { base.OnAttachedTo(map); _mirror.SetTarget(map.Pins); }
        protected override void OnDetachingFrom(Map map) { _mirror.SetTarget(null); base.OnDetachingFrom(map); }
    }

    public sealed class BindingPolylinesBehavior : MapBehavior
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(ObservableCollection<Polyline>), typeof(BindingPolylinesBehavior), null,
            propertyChanged: (b, o, n) => ((BindingPolylinesBehavior)b)._mirror.SetSource((ObservableCollection<Polyline>)n));

        readonly CollectionMirror<Polyline> _mirror = new CollectionMirror<Polyline>();

        public ObservableCollection<Polyline> Value { get => (ObservableCollection<Polyline>)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttachedTo(Map map) { base.OnAttachedTo(map); _mirror.SetTarget(map.Polylines); }
        protected override void OnDetachingFrom(Map map) { _mirror.SetTarget(null); base.OnDetachingFrom(map); }
    }

    public sealed class BindingCirclesBehavior : MapBehavior
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(ObservableCollection<Circle>), typeof(BindingCirclesBehavior), null,
            propertyChanged: (b, o, n) => ((BindingCirclesBehavior)b)._mirror.SetSource((ObservableCollection<Circle>)n));

        readonly CollectionMirror<Circle> _mirror = new CollectionMirror<Circle>();

        public ObservableCollection<Circle> Value { get => (ObservableCollection<Circle>)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttachedTo(Map map) { base.OnAttachedTo(map); _mirror.SetTarget(map.Circles); }
        protected override void OnDetachingFrom(Map map) { _mirror.SetTarget(null); base.OnDetachingFrom(map); }
    }

    /// <summary>Sends the map's visible region to the source (OneWayToSource by default).</summary>
    public sealed class BindingVisibleRegionBehavior : MapBehavior
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(MapSpan), typeof(BindingVisibleRegionBehavior), null, BindingMode.OneWayToSource);

        public MapSpan Value { get => (MapSpan)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttachedTo(Map map)
        {
            base.OnAttachedTo(map);
            map.PropertyChanged += OnMapPropertyChanged;
            Value = map.VisibleRegion;
        }

        protected override void OnDetachingFrom(Map map)
        {
            map.PropertyChanged -= OnMapPropertyChanged;
            base.OnDetachingFrom(map);
        }

        void OnMapPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Map.VisibleRegion)) Value = ((Map)sender).VisibleRegion;
        }
    }

    public sealed class PinClickedToCommandBehavior : MapBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PinClickedToCommandBehavior));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        protected override void OnAttachedTo(Map map) { base.OnAttachedTo(map); map.PinClicked += OnPinClicked; }
        protected override void OnDetachingFrom(Map map) { map.PinClicked -= OnPinClicked; base.OnDetachingFrom(map); }

        void OnPinClicked(object sender, PinClickedEventArgs e)
        {
            if (Command?.CanExecute(e) == true) Command.Execute(e);
        }
    }

    public sealed class MapClickedToCommandBehavior : MapBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MapClickedToCommandBehavior));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        protected override void OnAttachedTo(Map map) { base.OnAttachedTo(map); map.MapClicked += OnMapClicked; }
        protected override void OnDetachingFrom(Map map) { map.MapClicked -= OnMapClicked; base.OnDetachingFrom(map); }

        void OnMapClicked(object sender, MapClickedEventArgs e)
        {
            if (Command?.CanExecute(e) == true) Command.Execute(e);
        }
    }

    public sealed class MoveToRegionBehavior : MapBehavior
    {
        public static readonly BindableProperty RequestProperty = BindableProperty.Create(nameof(Request),
            typeof(MoveToRegionRequest), typeof(MoveToRegionBehavior), null, propertyChanged: OnRequestChanged);

        public MoveToRegionRequest Request { get => (MoveToRegionRequest)GetValue(RequestProperty); set => SetValue(RequestProperty, value); }

        static void OnRequestChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (MoveToRegionBehavior)bindable;
            if (oldValue is MoveToRegionRequest oldRequest) oldRequest.MoveToRegionRequested -= behavior.OnMoveToRegionRequested;
            if (newValue is MoveToRegionRequest newRequest) newRequest.MoveToRegionRequested += behavior.OnMoveToRegionRequested;
        }

        void OnMoveToRegionRequested(MapSpan span, bool animate) => AssociatedObject?.MoveToRegion(span, animate);
    }

    public sealed class AnimateCameraBehavior : MapBehavior
    {
        public static readonly BindableProperty RequestProperty = BindableProperty.Create(nameof(Request),
            typeof(AnimateCameraRequest), typeof(AnimateCameraBehavior), null, propertyChanged: OnRequestChanged);

        public AnimateCameraRequest Request { get => (AnimateCameraRequest)GetValue(RequestProperty); set => SetValue(RequestProperty, value); }

        static void OnRequestChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (AnimateCameraBehavior)bindable;
            if (oldValue is AnimateCameraRequest oldRequest) oldRequest.AnimateCameraRequested -= behavior.OnAnimateCameraRequested;
            if (newValue is AnimateCameraRequest newRequest) newRequest.AnimateCameraRequested += behavior.OnAnimateCameraRequested;
        }

        Task OnAnimateCameraRequested(CameraUpdate update, TimeSpan duration) =>
            AssociatedObject?.AnimateCamera(update, duration) ?? Task.CompletedTask;
    }
}
