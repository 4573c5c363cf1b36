namespace LayersDTO;

/// <summary>
/// Shared by POIs and layers. The game's own categories (99-101) pick the question, right and
/// wrong markers; each has the names the app uses for it.
/// </summary>
public enum PoiAndLayerCategory
{
    HistoricCategory = 1,
    FoodAndDrinkCategory = 2,
    NatureCategory = 3,
    RecreationCategory = 4,
    CultureCategory = 5,
    ServicesCategory = 6,
    SmartCityCategory = 7,
    OtherCategory = 8,

    _99_user_crossing = 99,
    Question = _99_user_crossing,
    Game = _99_user_crossing,
    Unanswered = _99_user_crossing,

    _100_crossing_true = 100,
    CorrectQuestion = _100_crossing_true,
    AnsweredRight = _100_crossing_true,
    QuestionRight = _100_crossing_true,

    _101_crossing_false = 101,
    IncorrectQuestion = _101_crossing_false,
    AnsweredWrong = _101_crossing_false,
    QuestionWrong = _101_crossing_false
}
