namespace SynoMex
{
    /// <summary>
    /// Loading screen form. Only its type is used (Global.LoadingFrom); nothing opens it.
    /// </summary>
    public class LoadingForm : UGuiForm
    {
    }
}
