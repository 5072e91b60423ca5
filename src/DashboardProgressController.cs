/*
 * Drives a progress dashboard that shows pretest and posttest results and a 66-card heat map of
 * per-problem confidence for one chosen arithmetic procedure and level. Awake resolves UI objects
 * by name through ReferenceManager and builds the card grid. Start takes the procedure and level
 * from the current statistics, then wires the seven buttons. Every button handler only changes the
 * shared procedure or level field and calls UpdateStats. UpdateStats refreshes the labels and
 * highlight colours, then starts UpdateHeatMap to fill the cards from the matching statistics hash
 * table. The cards must exist before UpdateStats first runs, and Unity's Awake-then-Start order
 * guarantees this.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using SyneZa;


public class DashboardProgressController : MonoBehaviour {
	private Button progressAdditionButton;
	private Button progressSubtractionButton;
	private Button progressMultiplicationButton;
	private Button progressDivisionButton;
	private Button progressLevel1Button;
	private Button progressLevel2Button;
	private Button progressLevel3Button;
	private TextMeshProUGUI progressPretestLabel;
	private TextMeshProUGUI progressPosttestLabel;
	private TextMeshProUGUI progressPretestDateLabel;
	private TextMeshProUGUI progressPosttestDateLabel;
	private TextMeshProUGUI progressPretestReasonLabel;
	private TextMeshProUGUI progressPosttestReasonLabel;
	private GameObject progressHeatMapCardsPanel;
	private GameObject progressHeatMapPanel;
	private TextMeshProUGUI progressHeatMapLevelLabel;  
	private TextMeshProUGUI progressHeatMapSemiMasteredLabel;
    private TextMeshProUGUI progressHeatMapMasteredLabel;

    /// <summary>
    /// Together with level, this is the shared selection read by UpdateStats and UpdateHeatMap. The
    /// two start at Addition and 1 until SetDefaultLevel replaces them from the statistics.
    /// </summary>
    private MathProcedure procedure = MathProcedure.Addition;
	private int level = 1;

	private bool heatmapMode;
	/// <summary>
	/// CreateHeatMap clones this prefab 66 times. It must carry a MathCardScript, because the card
	/// array stores what GetComponent returns and UpdateHeatMap calls SetValue on every entry.
	/// </summary>
	public GameObject mathCardPrefab; 

	/// <summary>
	/// Each of the twelve lists gives, in card order, the problem keys looked up in one statistics
	/// heat-map hash table: entry i goes to card i. In the level 1 and 2 lists, each run of 11
	/// entries shares one operand. With 11 cards per column, each column therefore holds one
	/// family, e.g. A1 column 0 is 1+0 through 1+10 and S1 column 0 is 1-1 through 11-1.
	/// </summary>
	private List<String> heatmapA1 = new List<String>() {"1+0=?","1+1=?","1+2=?","1+3=?","1+4=?","1+5=?","1+6=?","1+7=?","1+8=?","1+9=?","1+10=?","2+0=?","2+1=?","2+2=?","2+3=?","2+4=?","2+5=?","2+6=?","2+7=?","2+8=?","2+9=?","2+10=?","3+0=?","3+1=?","3+2=?","3+3=?","3+4=?","3+5=?","3+6=?","3+7=?","3+8=?","3+9=?","3+10=?","4+0=?","4+1=?","4+2=?","4+3=?","4+4=?","4+5=?","4+6=?","4+7=?","4+8=?","4+9=?","4+10=?","5+0=?","5+1=?","5+2=?","5+3=?","5+4=?","5+5=?","5+6=?","5+7=?","5+8=?","5+9=?","5+10=?","6+0=?","6+1=?","6+2=?","6+3=?","6+4=?","6+5=?","6+6=?","6+7=?","6+8=?","6+9=?","6+10=?"};
	private List<String> heatmapA2 = new List<String>() {"7+0=?","7+1=?","7+2=?","7+3=?","7+4=?","7+5=?","7+6=?","7+7=?","7+8=?","7+9=?","7+10=?","8+0=?","8+1=?","8+2=?","8+3=?","8+4=?","8+5=?","8+6=?","8+7=?","8+8=?","8+9=?","8+10=?","9+0=?","9+1=?","9+2=?","9+3=?","9+4=?","9+5=?","9+6=?","9+7=?","9+8=?","9+9=?","9+10=?","10+0=?","10+1=?","10+2=?","10+3=?","10+4=?","10+5=?","10+6=?","10+7=?","10+8=?","10+9=?","10+10=?","11+0=?","11+1=?","11+2=?","11+3=?","11+4=?","11+5=?","11+6=?","11+7=?","11+8=?","11+9=?","11+10=?","12+0=?","12+1=?","12+2=?","12+3=?","12+4=?","12+5=?","12+6=?","12+7=?","12+8=?","12+9=?","12+10=?"};
	/// <summary>
	/// The level 3 lists mix problems whose unknown, written "?", sits in any of the three
	/// positions, so their columns do not share an operand.
	/// </summary>
	private List<String> heatmapA3 = new List<String>() {"1+?=1","?+4=5","?+7=8","1+?=9","?+4=6","2+?=7","?+7=9","2+?=10","2+9=?","?+6=9","?+7=10","3+?=11","?+9=12","3+?=13","4+?=5","4+?=6","?+4=8","4+6=?","?+9=13","?+4=9","5+?=10","5+6=?","5+?=13","5+9=?","?+3=9","?+4=10","6+?=11","6+?=14","?+9=15","6+?=16","?+1=8","7+?=9","?+7=14","7+?=15","7+9=?","7+?=17","8+?=10","8+?=13","8+?=14","?+7=15","8+?=16","8+9=?","9+?=11","?+4=13","9+?=14","?+7=16","9+?=17","9+9=?","?+4=14","10+?=15","?+6=16","?+7=17","10+?=18","10+?=20","?+1=12","11+?=13","?+4=15","11+?=16","11+6=?","?+9=20","12+3=?","?+4=16","?+6=18","?+7=19","12+?=20","12+?=22"};
	private List<String> heatmapS1 = new List<String>() {"1-1=?","2-1=?","3-1=?","4-1=?","5-1=?","6-1=?","7-1=?","8-1=?","9-1=?","10-1=?","11-1=?","2-2=?","3-2=?","4-2=?","5-2=?","6-2=?","7-2=?","8-2=?","9-2=?","10-2=?","11-2=?","12-2=?","3-3=?","4-3=?","5-3=?","6-3=?","7-3=?","8-3=?","9-3=?","10-3=?","11-3=?","12-3=?","13-3=?","4-4=?","5-4=?","6-4=?","7-4=?","8-4=?","9-4=?","10-4=?","11-4=?","12-4=?","13-4=?","14-4=?","5-5=?","6-5=?","7-5=?","8-5=?","9-5=?","10-5=?","11-5=?","12-5=?","13-5=?","14-5=?","15-5=?","6-6=?","7-6=?","8-6=?","9-6=?","10-6=?","11-6=?","12-6=?","13-6=?","14-6=?","15-6=?","16-6=?"};
	private List<String> heatmapS2 = new List<String>() {"7-7=?","8-7=?","9-7=?","10-7=?","11-7=?","12-7=?","13-7=?","14-7=?","15-7=?","16-7=?","17-7=?","8-8=?","9-8=?","10-8=?","11-8=?","12-8=?","13-8=?","14-8=?","15-8=?","16-8=?","17-8=?","18-8=?","9-9=?","10-9=?","11-9=?","12-9=?","13-9=?","14-9=?","15-9=?","16-9=?","17-9=?","18-9=?","19-9=?","10-10=?","11-10=?","12-10=?","13-10=?","14-10=?","15-10=?","16-10=?","17-10=?","18-10=?","19-10=?","20-10=?","11-11=?","12-11=?","13-11=?","14-11=?","15-11=?","16-11=?","17-11=?","18-11=?","19-11=?","20-11=?","21-11=?","12-12=?","13-12=?","14-12=?","15-12=?","16-12=?","17-12=?","18-12=?","19-12=?","20-12=?","21-12=?","22-12=?"};
	private List<String> heatmapS3 = new List<String>() {"2-?=1","5-?=4","?-1=6","?-1=8","3-?=1","6-?=4","?-2=6","10-?=8","?-2=9","?-3=3","7-?=4","?-3=6","10-?=7","11-3=?","?-4=0","8-?=4","?-4=6","11-?=7","?-4=9","?-5=3","10-5=?","?-5=6","12-?=7","?-5=9","7-?=1","?-6=3","?-6=6","13-?=7","14-6=?","?-6=9","?-7=3","11-?=4","?-7=6","14-?=7","15-7=?","?-7=9","10-?=2","?-8=3","12-?=4","13-8=?","15-?=7","?-8=9","?-9=0","?-9=3","13-?=4","14-9=?","?-9=6","?-9=9","11-?=1","?-10=3","14-?=4","?-10=6","17-?=7","20-?=9","?-11=3","15-?=4","?-11=6","18-?=7","19-11=?","?-11=9","?-12=0","13-?=1","16-?=4","?-12=6","19-?=7","?-12=9"};
	private List<String> heatmapM1 = new List<String>() {"1×0=?","1×1=?","1×2=?","1×3=?","1×4=?","1×5=?","1×6=?","1×7=?","1×8=?","1×9=?","1×10=?","2×0=?","2×1=?","2×2=?","2×3=?","2×4=?","2×5=?","2×6=?","2×7=?","2×8=?","2×9=?","2×10=?","3×0=?","3×1=?","3×2=?","3×3=?","3×4=?","3×5=?","3×6=?","3×7=?","3×8=?","3×9=?","3×10=?","4×0=?","4×1=?","4×2=?","4×3=?","4×4=?","4×5=?","4×6=?","4×7=?","4×8=?","4×9=?","4×10=?","5×0=?","5×1=?","5×2=?","5×3=?","5×4=?","5×5=?","5×6=?","5×7=?","5×8=?","5×9=?","5×10=?","6×0=?","6×1=?","6×2=?","6×3=?","6×4=?","6×5=?","6×6=?","6×7=?","6×8=?","6×9=?","6×10=?"};
	private List<String> heatmapM2 = new List<String>() {"7×0=?","7×1=?","7×2=?","7×3=?","7×4=?","7×5=?","7×6=?","7×7=?","7×8=?","7×9=?","7×10=?","8×0=?","8×1=?","8×2=?","8×3=?","8×4=?","8×5=?","8×6=?","8×7=?","8×8=?","8×9=?","8×10=?","9×0=?","9×1=?","9×2=?","9×3=?","9×4=?","9×5=?","9×6=?","9×7=?","9×8=?","9×9=?","9×10=?","10×0=?","10×1=?","10×2=?","10×3=?","10×4=?","10×5=?","10×6=?","10×7=?","10×8=?","10×9=?","10×10=?","11×0=?","11×1=?","11×2=?","11×3=?","11×4=?","11×5=?","11×6=?","11×7=?","11×8=?","11×9=?","11×10=?","12×0=?","12×1=?","12×2=?","12×3=?","12×4=?","12×5=?","12×6=?","12×7=?","12×8=?","12×9=?","12×10=?"};
	private List<String> heatmapM3 = new List<String>() {"?×4=4","?×7=7","1×?=8","1×9=?","?×4=8","?×7=14","2×?=16","2×9=?","2×?=20","3×?=6","?×4=12","?×7=21","3×?=24","3×?=30","?×4=16","4×?=20","?×7=28","4×?=32","?×9=36","?×4=20","5×?=30","?×7=35","5×?=40","?×9=45","6×?=12","?×5=30","?×7=42","6×?=48","6×9=?","6×?=60","?×1=7","?×4=28","7×?=35","?×7=49","7×?=56","7×9=?","?×1=8","8×3=?","8×?=40","?×6=48","?×7=56","8×?=64","9×?=18","?×4=36","9×6=?","?×7=63","9×?=72","?×9=81","?×3=30","10×?=50","?×6=60","?×7=70","10×?=80","10×?=100","?×4=44","11×?=55","?×7=77","11×?=88","11×9=?","11×?=110","?×1=12","12×?=24","?×4=48","?×7=84","12×?=96","12×?=120"};
	private List<String> heatmapD1 = new List<String>() {"0÷1=?","1÷1=?","2÷1=?","3÷1=?","4÷1=?","5÷1=?","6÷1=?","7÷1=?","8÷1=?","9÷1=?","10÷1=?","0÷2=?","2÷2=?","4÷2=?","6÷2=?","8÷2=?","10÷2=?","12÷2=?","14÷2=?","16÷2=?","18÷2=?","20÷2=?","0÷3=?","3÷3=?","6÷3=?","9÷3=?","12÷3=?","15÷3=?","18÷3=?","21÷3=?","24÷3=?","27÷3=?","30÷3=?","0÷4=?","4÷4=?","8÷4=?","12÷4=?","16÷4=?","20÷4=?","24÷4=?","28÷4=?","32÷4=?","36÷4=?","40÷4=?","0÷5=?","5÷5=?","10÷5=?","15÷5=?","20÷5=?","25÷5=?","30÷5=?","35÷5=?","40÷5=?","45÷5=?","50÷5=?","0÷6=?","6÷6=?","12÷6=?","18÷6=?","24÷6=?","30÷6=?","36÷6=?","42÷6=?","48÷6=?","54÷6=?","60÷6=?"};
	private List<String> heatmapD2 = new List<String>() {"0÷7=?","7÷7=?","14÷7=?","21÷7=?","28÷7=?","35÷7=?","42÷7=?","49÷7=?","56÷7=?","63÷7=?","70÷7=?","0÷8=?","8÷8=?","16÷8=?","24÷8=?","32÷8=?","40÷8=?","48÷8=?","56÷8=?","64÷8=?","72÷8=?","80÷8=?","0÷9=?","9÷9=?","18÷9=?","27÷9=?","36÷9=?","45÷9=?","54÷9=?","63÷9=?","72÷9=?","81÷9=?","90÷9=?","0÷10=?","10÷10=?","20÷10=?","30÷10=?","40÷10=?","50÷10=?","60÷10=?","70÷10=?","80÷10=?","90÷10=?","100÷10=?","0÷11=?","11÷11=?","22÷11=?","33÷11=?","44÷11=?","55÷11=?","66÷11=?","77÷11=?","88÷11=?","99÷11=?","110÷11=?","0÷12=?","12÷12=?","24÷12=?","36÷12=?","48÷12=?","60÷12=?","72÷12=?","84÷12=?","96÷12=?","108÷12=?","120÷12=?"};
	private List<String> heatmapD3 = new List<String>() {"?÷1=3","4÷?=4","5÷1=?","?÷1=9","?÷2=0","?÷2=3","?÷2=6","14÷?=7","?÷2=9","12÷?=4","?÷3=6","21÷?=7","24÷3=?","?÷3=9","?÷4=3","16÷?=4","?÷4=6","28÷?=7","?÷4=9","5÷?=1","20÷?=4","?÷5=6","35÷?=7","?÷5=9","6÷?=1","24÷?=4","?÷6=6","42÷?=7","48÷6=?","?÷6=9","?÷7=3","28÷?=4","?÷7=6","49÷?=7","56÷7=?","?÷7=9","8÷?=1","?÷8=2","?÷8=3","32÷?=4","?÷8=6","56÷?=7","?÷9=0","?÷9=3","36÷?=4","?÷9=5","?÷9=6","63÷?=7","10÷?=1","?÷10=3","?÷10=6","70÷?=7","80÷?=8","?÷10=9","?÷11=3","44÷?=4","?÷11=6","77÷?=7","88÷11=?","?÷11=9","?÷12=3","48÷?=4","?÷12=5","?÷12=6","84÷?=7","?÷12=9"};

    /// <summary>
    /// Holds one entry per heat-map card, filled in CreateHeatMap. Its length of 66 matches
    /// total_problems in UpdateHeatMap and the 6-by-11 grid, so no key list may be longer than 66.
    /// </summary>
    private MathCardScript[] mathCardScripts = new MathCardScript[66];





	/// <summary>
	/// All UI references are resolved here, before Start, because SetDefaultLevel in Start writes
	/// to these labels and buttons at once. CreateHeatMap comes last because it parents the cards
	/// under the cards panel found just above.
	/// </summary>
	void Awake()
	{
		progressAdditionButton= ReferenceManager.Instance.Find("ProgressAdditionButton").GetComponent<Button>();
		progressSubtractionButton = ReferenceManager.Instance.Find("ProgressSubtractionButton").GetComponent<Button>();
		progressMultiplicationButton= ReferenceManager.Instance.Find("ProgressMultiplicationButton").GetComponent<Button>();
		progressDivisionButton = ReferenceManager.Instance.Find("ProgressDivisionButton").GetComponent<Button>();
		progressLevel1Button = ReferenceManager.Instance.Find("ProgressLevel1Button").GetComponent<Button>();
		progressLevel2Button = ReferenceManager.Instance.Find("ProgressLevel2Button").GetComponent<Button>();
		progressLevel3Button = ReferenceManager.Instance.Find("ProgressLevel3Button").GetComponent<Button>();
		progressPretestLabel = ReferenceManager.Instance.Find("ProgressPretestLabel").GetComponent<TextMeshProUGUI>();
		progressPosttestLabel=ReferenceManager.Instance.Find("ProgressPosttestLabel").GetComponent<TextMeshProUGUI>();
		progressPretestDateLabel=ReferenceManager.Instance.Find("ProgressPretestDateLabel").GetComponent<TextMeshProUGUI>();
		progressPosttestDateLabel=ReferenceManager.Instance.Find("ProgressPosttestDateLabel").GetComponent<TextMeshProUGUI>();
		progressPretestReasonLabel=ReferenceManager.Instance.Find("ProgressPretestReasonLabel").GetComponent<TextMeshProUGUI>();
		progressPosttestReasonLabel=ReferenceManager.Instance.Find("ProgressPosttestReasonLabel").GetComponent<TextMeshProUGUI>();
		progressHeatMapPanel = ReferenceManager.Instance.Find("ProgressHeatMapPanel");
		progressHeatMapLevelLabel = ReferenceManager.Instance.Find("ProgressHeatMapLevelLabel").GetComponent<TextMeshProUGUI>();
		progressHeatMapSemiMasteredLabel=ReferenceManager.Instance.Find("ProgressHeatMapSemiMasteredLabel").GetComponent<TextMeshProUGUI>();
		progressHeatMapMasteredLabel=ReferenceManager.Instance.Find("ProgressHeatMapMasteredLabel").GetComponent<TextMeshProUGUI>();
		progressHeatMapCardsPanel = ReferenceManager.Instance.Find("ProgressHeatMapCardsPanel");

		CreateHeatMap();
	}


	// Use this for initialization
	void Start () {
		// SetDefaultLevel calls the handlers directly rather than through button clicks, so it
		// does not depend on the listeners added next.
		SetDefaultLevel();
		SetListers();
	}
	private void CreateHeatMap()
	{
		// Lays the cards out column by column, 11 cards per column, so the 66 cards form 6
		// columns.
		for (int i = 0; i < 66; i++)
		{

			GameObject mathCard = Instantiate(mathCardPrefab);
            mathCardScripts[i] = mathCard.GetComponent<MathCardScript>();
			mathCard.transform.SetParent(progressHeatMapCardsPanel.transform);
			// i / 11 is already integer division, so Floor leaves it unchanged. Example: i = 13
			// gives column 1, so x = 60 - 147 = -87, and row 2, so y = 170 - 70 = 100. The z value
			// is copied from the card's world position after parenting.
			mathCard.transform.localPosition = new Vector3((Mathf.Floor(i / 11)*60)-147, 170-((i % 11) * 35), mathCard.transform.position.z);
		}
	}
	private void SetListers()
	{
		// These listeners are added once, in Start. Each click sets one selection field and
		// redraws through UpdateStats.
		progressAdditionButton.onClick.AddListener(delegate {AdditionTouched(); });
		progressSubtractionButton.onClick.AddListener(delegate {SubtractionTouched(); });
		progressMultiplicationButton.onClick.AddListener(delegate { MultiplicationTouched(); });
		progressDivisionButton.onClick.AddListener(delegate { DivisionTouched(); });
		progressLevel1Button.onClick.AddListener(delegate { Level1Touched(); });
		progressLevel2Button.onClick.AddListener(delegate { Level2Touched(); });
		progressLevel3Button.onClick.AddListener(delegate { Level3Touched(); });
	}
	public void SetDefaultLevel()
	{
		// Only the four listed MathProcedure values are matched, and any other value leaves
		// procedure unchanged. Likewise, a current_level outside 1 to 3 keeps the level already
		// held.
		switch (Data.Instance.currentStatistics.GetCurrentProcedure())
		{
			case MathProcedure.Addition:
				AdditionTouched();
				break;
			case MathProcedure.Subtraction:
				SubtractionTouched();
				break;
			case MathProcedure.Division:
				DivisionTouched();
				break;
			case MathProcedure.Multiplication:
				MultiplicationTouched();
				break;

		}
		switch (Data.Instance.currentStatistics.current_level)
        {
			case 1:
				Level1Touched();
				break;
			case 2:
				Level2Touched();
				break;
			case 3:
				Level3Touched();
				break;
		}
        // Each matched case has already called UpdateStats once. This final call redraws with both
        // the procedure and the level from the statistics applied.
        UpdateStats();
	}







	/// <summary>
	/// Like the other six handlers, this one changes a single selection field and redraws
	/// everything through UpdateStats.
	/// </summary>
	private void AdditionTouched()
	{
		procedure = MathProcedure.Addition;
		UpdateStats();

	}

	private void SubtractionTouched()
	{
		procedure = MathProcedure.Subtraction;
        UpdateStats();
    }

	private void MultiplicationTouched()
	{
		procedure = MathProcedure.Multiplication;
		UpdateStats();
	}

	private void DivisionTouched()
	{
		procedure = MathProcedure.Division;
		UpdateStats();
		
	}

	private void Level1Touched()
	{
		level = 1;

        UpdateStats();

	}

	private void Level2Touched()
	{
		level = 2;

        UpdateStats();

	}

	private void Level3Touched()
	{
		level = 3;

        UpdateStats();

	}
   

	/// <summary>
	/// Rebuilds the whole dashboard for the current procedure and level: percent labels, heading,
	/// button highlights, reason and date labels, then the heat map.
	/// </summary>
	public void UpdateStats()
	{
		Statistics s = Data.Instance.currentStatistics;
        // The percent labels written in this block are compared with fixed strings further down to
        // choose the date labels, so they must be set first.
        if (Data.Instance != null && s != null)
		{
			progressPretestLabel.text = s.PretestPercentDisplayLabel(procedure, level);
			progressPosttestLabel.text = s.PosttestPercentDisplayLabel(procedure, level);


			// Exactly one procedure button is tinted white and the other three GreyAlpha. Any
			// procedure not matched by the first three branches falls to the Division branch.
			if (procedure == MathProcedure.Addition)
			{
				// The heading joins the upper-cased translated procedure name, two spaces and the
				// upper-cased translation of "Level", followed directly by the level number with
				// no space.
				progressHeatMapLevelLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Addition").ToUpper() + "  " + LocalizationManager.Instance.GetCurrentTranslation("Level").ToUpper() + level.ToString();
				progressAdditionButton.gameObject.GetComponent<Image>().color = Color.white;
				progressSubtractionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressMultiplicationButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressDivisionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
			}
			else if (procedure == MathProcedure.Subtraction)
            {
				progressHeatMapLevelLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Subtraction").ToUpper() + "  " + LocalizationManager.Instance.GetCurrentTranslation("Level").ToUpper() + level.ToString();
				progressAdditionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressSubtractionButton.gameObject.GetComponent<Image>().color = Color.white;
				progressMultiplicationButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressDivisionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
			}
			else if (procedure == MathProcedure.Multiplication)
            {
				progressHeatMapLevelLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Multiplication").ToUpper() + "  " + LocalizationManager.Instance.GetCurrentTranslation("Level").ToUpper() + level.ToString();
				progressAdditionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressSubtractionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressMultiplicationButton.gameObject.GetComponent<Image>().color = Color.white;
				progressDivisionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
			}
			else
            {
				progressHeatMapLevelLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Division").ToUpper() + "  " + LocalizationManager.Instance.GetCurrentTranslation("Level").ToUpper() + level.ToString();
				progressAdditionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressSubtractionButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressMultiplicationButton.gameObject.GetComponent<Image>().color = BMColor.GreyAlpha();
				progressDivisionButton.gameObject.GetComponent<Image>().color = Color.white;
			}





        }

		// Only the selected level's button text gets the fixed highlight colour, and the others
		// get GreyAlpha. Any level other than 1 or 2 highlights the third button.
		if (level == 1)
		{
			progressLevel1Button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.65f, 0.91f, 1f);
			progressLevel2Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
			progressLevel3Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();

		}
		else if (level == 2)
		{
			progressLevel1Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
			progressLevel2Button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.65f, 0.91f, 1f);
			progressLevel3Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
		}
		else
		{
			progressLevel1Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
			progressLevel2Button.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
			progressLevel3Button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.65f, 0.91f, 1f);
		}


		// In these calls, true selects the pretest and false the posttest. The date label depends
		// on the percent label text already set. If that text equals the upper-cased "Skipped"
		// translation, the StartedAtLaterLevel message is shown. If it is "-", the Incomplete
		// message is shown. Otherwise the stored test date is shown.
		progressPretestReasonLabel.text = s.TestFailureString(procedure, level, true);
		if (progressPretestLabel.text == LocalizationManager.Instance.GetCurrentTranslation("Skipped").ToUpper())
        {
			progressPretestDateLabel.text = LocalizationManager.Instance.GetCurrentTranslation("StartedAtLaterLevel");
		}
        else if (progressPretestLabel.text == "-")
        {
			progressPretestDateLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Incomplete");
		}
        else
        {
			progressPretestDateLabel.text = s.TestDate(procedure, level, true);
		}
		// Uses the same three-way choice as the pretest labels, applied to the posttest percent
		// label.
		progressPosttestReasonLabel.text = s.TestFailureString(procedure, level, false);
		if (progressPosttestLabel.text == LocalizationManager.Instance.GetCurrentTranslation("Skipped").ToUpper())
		{
			progressPosttestDateLabel.text = LocalizationManager.Instance.GetCurrentTranslation("StartedAtLaterLevel");
		}
		else if (progressPosttestLabel.text == "-")
		{
			progressPosttestDateLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Incomplete");
		}
		else
		{
			progressPosttestDateLabel.text = s.TestDate(procedure, level, false);
		}
        // UpdateHeatMap does all its work before its only yield, so StartCoroutine finishes
        // filling the cards before it returns. Each call starts a new coroutine.
        StartCoroutine(UpdateHeatMap());

    }

	/// <summary>
	/// Picks the key list and statistics hash table for the current procedure and level, then sets
	/// a confidence on each card and counts the semi-mastered and mastered problems.
	/// </summary>
	IEnumerator UpdateHeatMap()
    {
		// These empty defaults are replaced in each of the four MathProcedure cases. Within a
		// procedure, any level other than 1 or 2 uses the level 3 table and list.
		Hashtable hashTable = new Hashtable();
		List<String> presetKeys = new List<String>();
        switch(procedure)
        {
			case MathProcedure.Addition:
				if (level == 1)
				{
					hashTable = Data.Instance.currentStatistics.addition_level1_heatmap_hash;
					presetKeys = heatmapA1;
				}
                else if (level == 2)
                {
					presetKeys = heatmapA2;
					hashTable = Data.Instance.currentStatistics.addition_level2_heatmap_hash;
				}
                else
                {
					presetKeys = heatmapA3;
					hashTable = Data.Instance.currentStatistics.addition_level3_heatmap_hash;
				}
				break;
			case MathProcedure.Subtraction:
				if (level == 1)
				{
					presetKeys = heatmapS1;
					hashTable = Data.Instance.currentStatistics.subtraction_level1_heatmap_hash;

				}
				else if (level == 2)
				{
					hashTable = Data.Instance.currentStatistics.subtraction_level2_heatmap_hash;
					presetKeys = heatmapS2;
				}
				else
				{
					hashTable = Data.Instance.currentStatistics.subtraction_level3_heatmap_hash;
					presetKeys = heatmapS3;
				}
				break;
			case MathProcedure.Multiplication:
				if (level == 1)
				{
					hashTable = Data.Instance.currentStatistics.multiplication_level1_heatmap_hash;
					presetKeys = heatmapM1;
				}
				else if (level == 2)
				{
					hashTable = Data.Instance.currentStatistics.multiplication_level2_heatmap_hash;
					presetKeys = heatmapM2;
				}
				else
				{
					hashTable = Data.Instance.currentStatistics.multiplication_level3_heatmap_hash;
					presetKeys = heatmapM3;
				}
				break;
			case MathProcedure.Division:
				if (level == 1)
				{
					hashTable = Data.Instance.currentStatistics.division_level1_heatmap_hash;
					presetKeys = heatmapD1;
				}
				else if (level == 2)
				{
					hashTable = Data.Instance.currentStatistics.division_level2_heatmap_hash;
					presetKeys = heatmapD2;
				}
				else
				{
					hashTable = Data.Instance.currentStatistics.division_level3_heatmap_hash;
					presetKeys = heatmapD3;
				}
				break;

		}

		// If the chosen statistics table is null, the cards and both counter labels keep whatever
		// they showed before.
		if (hashTable != null)
        {
			int semi_mastered = 0;
			int mastered = 0;
			int total_problems = 66;

			// Precedence is as follows: a beaten level sets every card to 7, no attempt on the
			// test checked with true sets every card to 0, and only otherwise are stored values
			// read.
			bool level_is_mastered = Data.Instance.currentStatistics.LevelIsBeaten(procedure, level);
			bool level_has_not_been_attempted = !Data.Instance.currentStatistics.TestHasAnAttempt(procedure, level, true);

			// All 66 cards are cleared first, so any card beyond the key list shows "-" with
			// confidence 0 instead of keeping values from the previous selection.
			foreach (MathCardScript card in mathCardScripts)
            {
				card.SetValue("-", 0);

			}
			int index = 0;
			Statistics stats = Data.Instance.currentStatistics;
            foreach (string key in presetKeys)
            {
                MathCardScript cardScript = mathCardScripts[index];
				
				int confidence;
				if (level_is_mastered)
				{
					confidence = 7;
				}
				else if (level_has_not_been_attempted)
				{
					confidence = 0;
				}
				else
				{
					// A key missing from the table yields null, and Convert.ToInt32 turns null
					// into 0, so unseen problems count as confidence 0.
					confidence = Convert.ToInt32(hashTable[key]);
				}

				// Confidence 3 to 6 counts as semi-mastered and 7 or more as mastered. For
				// example, 2 counts as neither, 5 as semi-mastered and 7 as mastered. A beaten
				// level with 66 keys therefore shows 0/66 semi-mastered and 66/66 mastered.
				semi_mastered = confidence <= 2 || confidence >= 7 ? semi_mastered : semi_mastered + 1;
				mastered = confidence <= 6 ? mastered : mastered + 1;

				cardScript.SetValue(key, confidence);
				index++;
			}
			// The denominator is fixed at 66, whatever the length of the key list.
			progressHeatMapSemiMasteredLabel.text = semi_mastered.ToString() + "/" + total_problems.ToString();
			progressHeatMapMasteredLabel.text = mastered.ToString() + "/" + total_problems.ToString();

		}


		// This yield only ends the coroutine, because all the work above has already run.
		yield return new WaitForSeconds(0f);

    }

	/// <summary>
	/// Orders problem strings by their first operand, then by the operand between the operator and
	/// '='. The operator is detected from x only and reused for y.
	/// </summary>
	public class ProblemComparer : IComparer<String>
	{

		/// <summary>
		/// Example: comparing "2+5=?" with "2+10=?" finds equal first operands (2 and 2), then
		/// compares 5 with 10 and returns -1.
		/// </summary>
		public int Compare(string x, string y)
		{

			try
			{

				// The operator is checked in the order +, -, ×, ÷, and the first one found in x
				// wins.
				char operation = '\0';
				if (x.Contains("+"))
				{

					operation = '+';
				}
				if (operation == '\0' && x.Contains("-"))
				{
					operation = '-';

				}
				if (operation == '\0' && x.Contains("×"))
				{
					operation = '×';

				}
				if (operation == '\0' && x.Contains("÷"))
				{
					operation = '÷';

				}
						
				// Reads the first two characters with the operator replaced by a space, and
				// int.Parse accepts the trailing space. Examples: "7+10=?" becomes "7 ", which is
				// 7, and "12+3=?" stays "12", which is 12. A leading "?" makes int.Parse throw,
				// and the catch below handles it.
				int xFirstNumber = int.Parse(x.Substring(0, 2).Replace(operation, ' '));
				int yFirstNumber = int.Parse(y.Substring(0, 2).Replace(operation, ' '));

				// Only when the first operands are equal does the comparison fall through to the
				// second operands.
				if (xFirstNumber > yFirstNumber)
				{
					return 1;
				}
				else if (xFirstNumber < yFirstNumber)
				{
					return -1;
				}

				else
				{
					// The characters between the operator and '=' are parsed.
					// Example: "7+10=?" gives "10", which is 10.
					xFirstNumber = int.Parse(x.Substring(x.IndexOf(operation) + 1, x.IndexOf('=') - x.IndexOf(operation) - 1));
					yFirstNumber = int.Parse(y.Substring(y.IndexOf(operation) + 1, y.IndexOf('=') - y.IndexOf(operation) - 1));
					if (xFirstNumber > yFirstNumber)
					{
						return 1;
					}
					else if (xFirstNumber < yFirstNumber)
					{
						return -1;
					}
					else
					{
						return 0;
					}

				}
				

			}
			catch (Exception exp)
			{
				// Any parse or substring failure is printed, and the two strings are ranked as
				// equal by returning 0.
				print(exp.Message);
				return 0;
			}


		}


	}



}
