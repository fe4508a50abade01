namespace GalraLio.MyGym.Data.Localization
{
    /// <summary>
    /// Source of the localization tables as CSV text: the languages list and the strings.
    /// </summary>
    public interface ILocalizationDataProvider
    {
        string LanguagesData { get; }

        string LocalizationData { get; }
    }
}
