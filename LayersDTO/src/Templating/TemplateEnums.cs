namespace LayersDTO.Templating
{
    /// <summary>
    /// Kind of a template. The app's pages use the short names; each is the same value as the
    /// template class's id. Multiple choice and photo assignment are the kinds that AnswerLogic
    /// counts as questions: both carry the question id where it reads it.
    /// </summary>
    public enum TemplateId
    {
        TextTemplateId = 1,
        ImageTemplateId = 2,
        AudioTemplateId = 3,
        VideoTemplateId = 4,
        MediaTemplateId = 5,
        MultipleChoiceTemplateId = 6,
        OpenQuestionTemplateId = 7,
        PhotoAssignmentId = 8,
        WebViewTemplateId = 9,
        ContactTemplateId = 10,

        Text = TextTemplateId,
        Image = ImageTemplateId,
        Audio = AudioTemplateId,
        Video = VideoTemplateId,
        Media = MediaTemplateId,
        MultipleChoice = MultipleChoiceTemplateId,
        OpenQuestion = OpenQuestionTemplateId,
        ImageAssignment = PhotoAssignmentId,
        WebView = WebViewTemplateId,
        Contact = ContactTemplateId,

        Question = MultipleChoiceTemplateId,
        SlotQuestion = PhotoAssignmentId,
        MultiplePhotoQuestion = PhotoAssignmentId,

        FreeText = 11,
        SocialMedia = 12,
        Gallery = 13,
        EmbeddedVideo = 14,
        ImageSeries = 15,
        ImageSlider = 16,
        GallerySlider = 17,
        ContactForm = 18,
        VideoPlayer = 19,
        Quiz = 20,
        Augmented = 21,
        ArLocationBasedCoordinates = 22,
        ArLocationOnMarker = 23,
        ArObjectTriggerId = 24,
        ArPickupItem = 25,
        ArItemController = 26,
        ARLogBookTemplateV3 = 27,
        SlotQuestionWithAnswer = 28
    }

    /// <summary>
    /// Name of a template record.
    /// </summary>
    public enum TemplateField
    {
        Id = 1,
        Name,
        Title,
        Text,
        Description,
        Image,
        PoiImage,
        Picture,
        Images,
        ImageList,
        MultipleImages,
        Media,
        Media1,
        Audio,
        Video,
        ExternalVideo,
        AutoPlay,
        Url,
        URL,
        Address,
        ContactInformation,
        OpeningsHours,
        SenderName,
        SenderProfileImage,
        UserName,
        QuestionText,
        QuestionImage,
        Question1,
        Question2,
        Answers,
        CorrectAnswerId,
        OpenQuestionAnswer,
        Points,
        COINS,
        LOGBOOK,
        ArObjectId,
        ArObjectAndroid,
        ArObjectiOS,
        TemplateObjectId,
        TemplateObjectAnimationIndex,
        RequiredPickupItem,
        RequiredPickupItemQuantity,
        ArOpenQuestionRightSceneId,
        ArOpenQuestionWrongSceneId,
        GoToEndAr,
        GoToEndArRightAnswer,
        GoToEndArWrongAnswer,
        TriggerSceneFrom,
        TriggerSceneTo,
        TriggerTransitionType
    }

    /// <summary>
    /// How an AR trigger moves to the next scene; stored in the template as its number.
    /// </summary>
    public enum TransitionType
    {
    }

    public interface IScene
    {
    }
}
