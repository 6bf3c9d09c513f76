namespace SynoMex
{
    /// <summary>
    /// Loading screen form. Only its type is used (Global.LoadingForm); nothing opens it.
    /// </summary>
    public class LoadingForm : UGuiForm
    {
    }
}
