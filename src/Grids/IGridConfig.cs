namespace Peltafen.Compliance.Grids
{
    /// <summary>
    /// The layout values a saved grid configuration and an update to it share.
    /// </summary>
    public interface IGridConfig
    {
        string GridConfigName { get; set; }

        string GridData { get; set; }

        string GridGroupState { get; set; }

        bool Shared { get; set; }

        string GridID { get; set; }
    }
}
