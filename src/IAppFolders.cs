/*
 * Exposes the folder for sample profile images and a settable web logs folder.
 */
namespace Peltafen.Compliance
{
    public interface IAppFolders
    {
        string SampleProfileImagesFolder { get; }

        string WebLogsFolder { get; set; }
    }
}
