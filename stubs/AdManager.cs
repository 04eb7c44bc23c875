// Stand-in for the ad service (not its code): a request for a pop-up ad is recorded and nothing
// is shown.
public class AdManager
{
    public static AdManager Instance { get; } = new AdManager();
    public int popAdRequests;

    public void LoadPopAd() { popAdRequests++; }
}
