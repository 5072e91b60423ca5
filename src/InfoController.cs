using SyneZa;
using TMPro;
using UnityEngine;

/// <summary>
/// The HUD's top bar: round clock, countdown, reason labels, credits, health and energy bars and
/// the mastered fraction, found by the ReferenceManager names below. A bar is drawn by scaling its
/// child "Fill" on x from 0 (empty) to 1 (full).
/// </summary>
public class InfoController : MonoBehaviour
{
    /// <summary>
    /// Shown in the countdown label from Start until the first countdown text arrives; the
    /// multiplayer games put their waiting-for-players text here.
    /// </summary>
    [HideInInspector]
    public string countdownDefaultText = string.Empty;

    /// <summary>
    /// Pads the credits with leading zeros to five digits, arcade style ("00120").
    /// </summary>
    [HideInInspector]
    public bool append0sToScore = true;

    private GameObject topInfo;
    private TextMeshProUGUI clockLabel;
    private TextMeshProUGUI countdownLabel;
    private TextMeshProUGUI reasonLabel;
    private TextMeshProUGUI subReasonLabel;
    private TextMeshProUGUI creditsLabel;
    private TextMeshProUGUI masteredFractionLabel;
    private GameObject healthBar;
    private GameObject energyBar;

    private void Awake()
    {
        topInfo = ReferenceManager.Instance.Find("InfoTopPanel");
        clockLabel = Label("InfoClockLabel");
        countdownLabel = Label("InfoCountdownLabel");
        reasonLabel = Label("InfoReasonLabel");
        subReasonLabel = Label("InfoSubReasonLabel");
        creditsLabel = Label("InfoCreditsLabel");
        masteredFractionLabel = Label("InfoMasteredFractionLabel");
        healthBar = ReferenceManager.Instance.Find("InfoHealthBar");
        energyBar = ReferenceManager.Instance.Find("InfoEnergyBar");
    }

    private void Start()
    {
        // A countdown that an earlier Start already began keeps its text.
        if (string.IsNullOrEmpty(countdownLabel.text))
        {
            countdownLabel.text = countdownDefaultText;
        }
    }

    private static TextMeshProUGUI Label(string name)
    {
        return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>();
    }

    public void SetClock(string formattedTime)
    {
        clockLabel.text = formattedTime;
    }

    public void SetCountdownLabel(string text)
    {
        countdownLabel.text = text;
    }

    public void SetReasonLabels(string reason, string subReason)
    {
        reasonLabel.text = reason;
        subReasonLabel.text = subReason;
    }

    public void SetCredits(int credits)
    {
        creditsLabel.text = "<sprite=0> " + (append0sToScore ? credits.ToString("D5") : credits.ToString());
    }

    public void SetHealthBarPercent(float percent)
    {
        SetBarPercent(healthBar, percent);
    }

    public void SetEnergyBarPercent(float percent)
    {
        SetBarPercent(energyBar, percent);
    }

    private static void SetBarPercent(GameObject bar, float percent)
    {
        bar.transform.Find("Fill").localScale = new Vector3(Mathf.Clamp01(percent / 100f), 1f, 1f);
    }

    public void ShowEnergyBar()
    {
        energyBar.SetActive(true);
    }

    public void HideEnergyBar()
    {
        energyBar.SetActive(false);
    }

    public void HideHealthBar()
    {
        healthBar.SetActive(false);
    }

    /// <summary>
    /// Mastered problems of the round's level, counting those mastered in this round.
    /// </summary>
    public void UpdateMasteredFraction()
    {
        Data data = Singleton<Data>.Instance;
        masteredFractionLabel.text = data.currentSprint.MasteredTotal() + "/" + data.currentStatistics.total_problems_count;
    }

    /// <summary>
    /// The clock turns red while a problem's own countdown runs in it.
    /// </summary>
    public void WarningTimeDisplay()
    {
        clockLabel.color = BMColor.Red();
    }

    public void SafeTimeDisplay()
    {
        clockLabel.color = Color.white;
    }

    /// <summary>
    /// Pre/post tests earn no credits and have no bars: only the clock and reason labels stay.
    /// </summary>
    public void ShowGameTestDisplay()
    {
        topInfo.SetActive(true);
        healthBar.SetActive(false);
        energyBar.SetActive(false);
        creditsLabel.gameObject.SetActive(false);
        masteredFractionLabel.gameObject.SetActive(false);
    }

    public void HideTopInfo()
    {
        topInfo.SetActive(false);
    }

    public void HideAll()
    {
        topInfo.SetActive(false);
        countdownLabel.text = string.Empty;
    }
}
