/*
 * Image fitting modes: fit, fit width, fit height or stretch.
 */
namespace CardCreator.Models
{
    public enum ImageFitMode
    {
        Fit = 0,
        FitWidth = 1,
        FitHeight = 2,
        Stretch = 3,
    }
}
