namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// One help screen an overlay shows and hides.
    /// </summary>
    public interface IScreen : IShowable
    {
    }
}
