/// <summary>
/// Options available from any screen
/// </summary>
public interface IGeneralScreenOptions {
        void ReturnHome();
}
