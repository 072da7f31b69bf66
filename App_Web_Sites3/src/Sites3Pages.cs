using System.Web.SessionState;

// The other parts of the three Sites3 pages that live in the global namespace: like the compiled
// pages, they use the session, and POTestAdd_Student reads its assembly's string resource.
public partial class sites3_potestadd_student_aspx : IRequiresSessionState
{
    private static object @__stringResource;

    public sites3_potestadd_student_aspx()
    {
        if (@__stringResource == null)
            @__stringResource = this.ReadStringResource();
    }

    protected override void FrameworkInitialize()
    {
        base.FrameworkInitialize();
        this.SetStringResourcePointer(@__stringResource, 0);
    }
}

public partial class sites3_potestall_pbt_aspx : IRequiresSessionState
{
}

public partial class sites3_updateqlocked_aspx : IRequiresSessionState
{
}
