/*
 * Runs a ship shop screen that shows the diamond balance, a grid of ships read from JSON stored in
 * GameManager, and an optional rewarded video. OnEnable creates a fresh AdMob wrapper and
 * subscribes to its reward events, and OnDisable unsubscribes from it. Start, which runs after the
 * first OnEnable, requests the reward ad and fills the grid. Update counts the balance label up
 * toward currentMaxScore, so a reward shows as a rising number. A click either buys a locked ship
 * (saving the updated JSON and selecting it) or selects an unlocked one, and the grid is redrawn
 * after each change.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class Shopping : MonoBehaviour
{
    public Text totalDiamondsText;
    public GameObject rewardVideoPanel;
    public Text rewardVideoPointText;
    public ShipCell[] shipCells;

    private ShipDataHolder shipDataHolder;
    private AdMob adMob;
    /// <summary>
    /// currentScore is the number on screen; currentMaxScore is the balance it counts toward.
    /// </summary>
    private float currentMaxScore, currentScore;
    /// <summary>
    /// Diamonds per second added to the shown number while it counts up.
    /// </summary>
    private int scoreIncreaseRate = 25;

    private void OnEnable()
    {
        // Every enable makes a new AdMob, so OnDisable removes the handlers from the same instance
        // they were added to.
        adMob = new AdMob();
        adMob.OnRewardAdLoaded += HandleRewardBasedVideoLoaded;
        adMob.OnRewardAdRewarded += HandleRewardBasedVideoRewarded;
        adMob.OnRewardAdClosed += HandleRewardBasedVideoClosed;
        adMob.ShowAd(AdMob.AdType.BannerAd);

        // Both start at the stored balance, so opening the screen shows no count-up.
        currentMaxScore = currentScore = GameManager.Instance.TotalDiamonds;
        // "#,###0" adds group separators, so 12345 shows as "12,345".
        totalDiamondsText.text = currentScore.ToString("#,###0");
        rewardVideoPointText.text = GameManager.Instance.RewardVideoPoint.ToString();
    }

    private void OnDisable()
    {
        adMob.RemoveRewardBasedVideoAdDelegates();
        adMob.OnRewardAdLoaded -= HandleRewardBasedVideoLoaded;
        adMob.OnRewardAdRewarded -= HandleRewardBasedVideoRewarded;
        adMob.OnRewardAdClosed -= HandleRewardBasedVideoClosed;
        adMob.RemoveAd(AdMob.AdType.BannerAd);
    }

    // Start is called before the first frame update
    void Start()
    {
        adMob.LoadAds(AdMob.AdType.RewardVideoAd);
      
        // If the ad is not ready yet, the panel stays hidden until HandleRewardBasedVideoLoaded
        // shows it.
        if (adMob.IsAdLoaded(AdMob.AdType.RewardVideoAd))
        {
            rewardVideoPanel.SetActive(true);
        }
        else
        {
            adMob.LoadAds(AdMob.AdType.RewardVideoAd);
            rewardVideoPanel.SetActive(false);
        }
        
        SetDataOnGrid();
    }

    // Update is called once per frame
    void Update()
    {
        if (currentScore < currentMaxScore)
        {
            // Example: at 60 fps each frame adds about 0.42, so a 100-diamond reward takes 4 s to
            // count up.
            float increaseScore = Time.deltaTime * scoreIncreaseRate;
            currentScore += increaseScore;
            if (currentScore > currentMaxScore)
            {
                // Clamped so the last step never overshoots the real balance.
                currentScore = currentMaxScore;
            }
            totalDiamondsText.text = currentScore.ToString("#,###0");
        }
    }

    public void OnGetRewardPoint()
    {
        // Does nothing while no reward ad is loaded.
        if(adMob != null && adMob.IsAdLoaded(AdMob.AdType.RewardVideoAd))
        {
            // Music is stopped while the ad plays and restarted when it closes, rewarded or not.
            GameManager.Instance.BackgroundAudioManager.Stop(AudioManager.SoundName.BackgroundMusic);
            adMob.ShowAd(AdMob.AdType.RewardVideoAd);
        }
    }

    /// <summary>
    /// Reparses the ship list from GameManager on every call and replaces shipDataHolder, so later
    /// clicks work on this fresh copy.
    /// </summary>
    private void SetDataOnGrid()
    {
        string shipDataString = GameManager.Instance.ShipData;
        shipDataHolder = JsonUtility.FromJson<ShipDataHolder>(shipDataString);

        string selectedShip = GameManager.Instance.SelectedShipName;
        string selectedSkin = GameManager.Instance.SelectedSkinName;

        if (shipCells != null && shipDataHolder.Ships != null)
        {
            for (int i = 0; i < shipCells.Length; i++)
            {
                ShipCell cell = shipCells[i];
                // Cells past the end of the ship list are blanked; ships past the number of cells
                // are not shown.
                if (i < shipDataHolder.Ships.Length)
                {
                    Ship ship = shipDataHolder.Ships[i];

                    // A locked ship with cost 0 is drawn as unlocked.
                    if (ship.IsLocked && ship.Cost != 0)
                    {
                        cell.lockView.SetActive(true);
                        cell.shipCost.text = ship.Cost.ToString("#,###0");
                    }
                    else
                    {
                        cell.tickImage.GetComponent<Image>().enabled = false;
                        cell.lockView.SetActive(false);
                    }
                   
                    cell.shipImage.GetComponent<Image>().enabled = true;
                    // A cell is ticked only when both the ship name and the skin name match the
                    // current selection.
                    if (ship.ShipName == selectedShip && ship.SkinName == selectedSkin)
                    {
                        cell.tickImage.GetComponent<Image>().enabled = true;
                    }
                    else
                    {
                        cell.tickImage.GetComponent<Image>().enabled = false;
                    }
                }
                else
                {
                    cell.shipImage.GetComponent<Image>().enabled = false;
                    cell.tickImage.GetComponent<Image>().enabled = false;
                    cell.lockView.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// index is the cell position and must not be negative; an index past the end of the ship list
    /// is ignored.
    /// </summary>
    public void OnGridViewItemClicked(int index)
    {
        if (shipDataHolder.Ships != null && index < shipDataHolder.Ships.Length)
        {
            Ship ship = shipDataHolder.Ships[index];
            if (ship.IsLocked)
            {
                // Buying needs the full cost; with too few diamonds the click does nothing.
                if (ship.Cost <= GameManager.Instance.TotalDiamonds)
                {
                    GameManager.Instance.TotalDiamonds -= ship.Cost;
                    // The label is set directly here, and the count-up fields follow the new balance.
                    currentMaxScore = currentScore = GameManager.Instance.TotalDiamonds;
                    totalDiamondsText.text = GameManager.Instance.TotalDiamonds.ToString("#,###0");
                    ship.IsLocked = false;
                    // The list is serialized back into GameManager, and SetDataOnGrid then rereads
                    // it from there.
                    GameManager.Instance.ShipData = JsonUtility.ToJson(shipDataHolder);
                    GameManager.Instance.SelectedShipName = ship.ShipName;
                    GameManager.Instance.SelectedSkinName = ship.SkinName;
                    SetDataOnGrid();
                }
            }
            else
            {
                GameManager.Instance.SelectedShipName = ship.ShipName;
                GameManager.Instance.SelectedSkinName = ship.SkinName;
                SetDataOnGrid();
            }
        }
    }

    public void ShowAlertDialog(string title, string msg)
    {

    }

    public void OnCloseAlertDialog()
    {

    }


    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        // Shows the reward button whenever an ad finishes loading, including the reloads requested
        // after each close.
        rewardVideoPanel.SetActive(true);
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        // Hides the button until the newly requested ad has loaded.
        rewardVideoPanel.SetActive(false);
        GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic,false);
        adMob.LoadAds(AdMob.AdType.RewardVideoAd);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Adds the reward but raises only the target, so Update counts the label up from the old
        // value.
        GameManager.Instance.TotalDiamonds += GameManager.Instance.RewardVideoPoint;
        currentMaxScore = GameManager.Instance.TotalDiamonds;
        GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic,false);
    }
}
