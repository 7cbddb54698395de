/*
 * Supported languages; by declaration order Russian is 0 and English is 1.
 */
namespace Features.Localization
{
    public enum Language
    {
        Russian,
        English
    }
}
