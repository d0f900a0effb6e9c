namespace Peltafen.Compliance.Workflows
{
    /// <summary>
    /// To whom a step's jobs are assigned: the treating organization unit, its manager, or the user
    /// who treated the previous job. Stored by member name in nvarchar(24).
    /// </summary>
    public enum JobAssignOption
    {
        OrganizationUnit,
        Manager,
        PreviousUser
    }
}
