/*
 * Wraps one language code string for binding.
 */
namespace LayersDTO;

public class LangCode
{
    public string Code { get; set; }
}
