/*
 * Wraps InitialArData, which is a button text with a BottomAction of type and URL strings;
 * InitializeArResponse reuses it.
 */
namespace LayersDTO.Request;

public class InitializeArRequest
{
    public InitialArData InitialArData { get; set; }
}

public class BottomAction
{
    public string Type { get; set; }

    public string Url { get; set; }
}

public class InitialArData
{
    public string ButtonText { get; set; }
    public BottomAction Action { get; set; }
}
