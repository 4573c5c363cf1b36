using System;

namespace LayersDTO
{
    /// <summary>
    /// A flags enum, so the values combine. For example, 3 means Route and Education.
    /// </summary>
    [Flags]
    public enum LayerType
    {
        Route = 1,
        Education = 2,
        Event = 4,

        RouteLayer = Route,
        EventLayer = Event,
        GameLayer = 8
    }

    /// <summary>
    /// The ordering in importance for this layer. 
    /// Currently only Normal and First are used in the app. But the system can be expanded with more levels.
    /// </summary>
    public enum ImportanceOrder
    {
        /// <summary>
        ///  The layer is just a normal order and will not be shows at the top of the list.
        /// </summary>
        Normal = 0,
        /// <summary>
        ///   The layer will be showed at the top of the list, even before First, Second and Third layers.
        /// </summary>
        First = 1,
        /// <summary>
        ///   The layer will be showed at the top of the list, even before Second and Third layers.
        /// </summary>
        Second = 2,
        /// <summary>
        ///   The layer will be showed at the top of the list, even before Third layers.
        /// </summary>
        Third = 3,

        /// <summary>
        ///   The layer will not show for anyone, will only be used for preview under construction layers.
        /// </summary>
        NotVisibleInApp = 4

    }
    /// <summary>
    ///     Profile types per user.
    /// </summary>
    public enum ProfileType
    {
        /// <summary>
        ///     Normal users that will pay for showing the ads.
        /// </summary>
        Normal = 1,

        /// <summary>
        ///     Premiums users that never see ads.
        /// </summary>
        Premium = 2,
    }

    /// <summary>
    /// Explicit values from 1, so 0 matches no transaction type.
    /// </summary>
    public enum TransactionType
    {
        AddCoins = 1,
        Withdraw = 2,
        GiftCoins = 3,
        RedeemCouponCode = 4,
        AddGrant = 5,
        SendToDepartment = 6,
        LoadEmission = 7
    }
    public enum TransactionStatus
    {
        /// <summary>
        /// Failed is 0, so an unset status reads as Failed.
        /// </summary>
        Failed=0,
        Success=1,
        Pending=2,
    }
    /// <summary>
    ///     Type of filtering
    /// </summary>
    public enum FilteringLayerType
    {
        /// <summary>
        ///     All Layers.
        /// </summary>
        AllLayers = 0,

        /// <summary>
        ///     Only TourismeLayer.
        /// </summary>
        TourismeLayer = 1,

        /// <summary>
        ///     Only SchulStralenLayer.
        /// </summary>
        SchulStralenLayer = 2,

        /// <summary>
        ///     Only CalsaliaLayer.
        /// </summary>
        CalsaliaLayer = 3,

        /// <summary>
        ///     Only GelderseVallei.
        /// </summary>
        GelderseVallei = 4
    }

    /// <summary>
    ///     The purpose of the route.
    /// </summary>
    public enum RouteType
    {
        /// <summary>
        /// Open route
        /// </summary>
        Open = 0,

        /// <summary>
        /// Route with a purpose to manage recreation
        /// </summary>
        Recreation = 1,

        /// <summary>
        /// Route with a purpose to manage agriculture
        /// </summary>
        Agriculture = 2,

        /// <summary>
        /// Route that belongs to a national initiative
        /// </summary>
        ProvinceManagedRoute = 3,

        Main = 4,
        Alternative = 5,
        Car = 6,
        Bike = 7,
        MTBWalking = 8,
        Electrical = 9,

        Driving = Car,
        Walking = MTBWalking
    }

    /// <summary>
    /// Points of Interest type
    /// </summary>
    public enum PoiType
    {
        /// <summary>
        /// The POI does not have a distinct type
        /// </summary>
        Other = 0,

        /// <summary>
        /// Nature related POI (Trees, nests, forest, grass, plants etc.)
        /// </summary>
        Nature,

        /// <summary>
        /// History related POI (History of a small village, national monuments, etc.)
        /// </summary>
        History,

        /// <summary>
        /// Architecture related POI (Museums, castles etc.)
        /// </summary>
        Architecture,

        /// <summary>
        /// Culture related POI (parks, beaches, churches etc.)
        /// </summary>
        Culture,

        /// <summary>
        /// Gastro related POI (restaurants, pubs etc.)
        /// </summary>
        Gastro,

        /// <summary>
        /// Miscellaneous POI that does not fit in any other specified type.
        /// </summary>
        OtherTwo,

        // Zero is the plain POI.
        Unkown = Other,
        Default = Other,
        Poi = Other,

        Ar = 7,
        AR = Ar,
        ArCollectable,
        ArImage,
        ArInfo,
        ArSkiTrack,
        Beacon,
        Challenge,
        Dynamic,
        GrabAndGoArGame,
        HuntingShowArGame,
        Pleb,
        RouteNode,
        Story,
        MULTILAYERS,
        OUTREMER
    }

    /// <summary>
    /// The authorization of the account
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// The account has no special authorization
        /// </summary>
        Normal = 0,

        /// <summary>
        /// The user can edit a specific layer
        /// </summary>
        Layer = 1,

        /// <summary>
        /// The user can manage action on the website and apps like creating Layers, Events and Polls.
        /// </summary>
        Developer = 2,

        /// <summary>
        /// The user can change and remove other accounts and has the same authorization as the Developer user type.
        /// </summary>
        Administrator = 3,

        /// <summary>
        /// The user is only intended to view the app. He can see the demo layer that is specifically created for this user.
        /// He is also only visible in the overview and can not edit the app in any way.
        /// </summary>
        View = 4,

        /// <summary>
        /// Mag worden gebruikt om berichten in te kijken en te exporteren.
        /// </summary>
        LayerExport = 5,

        /// <summary>
        /// Heeft alleen toegang tot de export
        /// </summary>
        OnlyExport = 6
    }

    /// <summary>
    /// Starts at 1, so a default of 0 is not a valid reward type.
    /// </summary>
    public enum RewardType
    {
        Multiple = 1,

        Open = 2
    }

    /// <summary>
    /// The numbers are explicit, so they must stay stable for stored data.
    /// </summary>
    public enum AnswerState
    {
        NotAnswered = 0,
        GoodAnswer = 1,
        BadAnswer = 2,
        Submitted = 3,

        Empty = NotAnswered,
        Default = NotAnswered,
        Correct = GoodAnswer,
        Wrong = BadAnswer,
        Incorrect = BadAnswer,
        Current = 4,
        Selected = Current,
        // The right answer shown after a wrong one was submitted.
        FillIn = 5,
        AfterSubmitCorrect = FillIn
    }

    public enum DiscountCodeState
    {
        /// <summary>
        /// The value 2 is skipped. Any stored values must keep these numbers.
        /// </summary>
        Disabled = 0,
        Active = 1,
        Finished = 3,

        PreActive = 4
    }

    /// <summary>
    /// Enabled is 0, so an unset state reads as Enabled.
    /// </summary>
    public enum LayerState
    {
        Enabled = 0,
        Disabled = 1,
        Hidden = 2
    }

    /// <summary>
    /// Starts at 1, so 0 matches no loading type.
    /// </summary>
    public enum LoadingType
    {
        All = 1,

        Widget = 2,
        Level = 3,
        Timer = 4,
        Point = 5
    }

    public enum CouponState
    {
        Active = 0,
        Activated = 1,
        Expired = 2
    }

    /// <summary>
    /// Starts at 1, so 0 matches no content type.
    /// </summary>
    public enum TypeContent
    {
        MessageTypeProfileImage = 1,
        MessageTypeText = 2,
        MessageTypeLayer = 3,
    }
    /// <summary>
    /// Starts at 1, so 0 matches no message content type.
    /// </summary>
    public enum MessageContentType
    {
        ImageAndMessage = 1,
        MessageOnly = 2,
        ImageOnly = 3,
    }

    public enum CustomStatusCode
    {
        Ok = 0,
        Failed = 1
    }

    /// <summary>
    /// Occupancy of a POI; the views read it as 0, 1 and 2.
    /// </summary>
    public enum TrafficStatus
    {
        NoTraffic = 0,
        ModerateTraffic = 1,
        HighTraffic = 2,

        Available = NoTraffic,
        Busy = ModerateTraffic,
        Full = HighTraffic,

        LOW = NoTraffic,
        MEDIUM = ModerateTraffic,
        HIGH = HighTraffic
    }

    public enum TypeOfReport
    {
        none = 0,
        spam = 1,
        innaproprate = 2,
        incorrect = 3
    }

    public enum QuickLayerType
    {
        Discover = 0,
        Routes = 1,
        Games = 2
    }

    /// <summary>
    /// State of a personal POI as its sender sees it.
    /// </summary>
    public enum PersonalPoiStatus
    {
        Pending = 0,
        Expired = 1,
        Opened = 2
    }

    public enum ServiceErrorCode
    {
    }
}
