/*
 * Declares an empty internal class with no fields or methods.
 */
namespace Browser.Boon.Collections
{
    class DownloadMovieDataCollections
    {
    }
}
