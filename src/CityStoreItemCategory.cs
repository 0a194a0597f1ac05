/*
 * The store page a city building is sold on. Pages and items are matched by value only, as set
 * on the store item assets and category pages, so no value is named in code.
 */
public enum CityStoreItemCategory
{
}
