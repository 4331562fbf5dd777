/*
 * Tutorial kinds: keys of DialogManager's messages and of the saved tutorial history.
 */
namespace Main.Data
{
    public enum TutorialType
    {
        Normal,
        MultiLine,
        OneWay,
    }
}
