/*
 * The people who speak in city dialogs. formCityDialog shows a speaker by indexing its character
 * lists with this value, so they follow this order; Invisible is no one and is never shown.
 */
public enum CityCharacters
{
    ChiefOfStaff,
    Engineer,
    Achitect,
    Invisible
}
