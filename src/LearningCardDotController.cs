/*
 * Fills the learning-card dot panels for one problem. Awake looks up every panel Image by name
 * through ReferenceManager and groups them into arrays. SetProblem then picks a layout from the
 * problem's procedure string. Addition and subtraction show each number as up to three ten-dot
 * cells. Division swaps the FO group, and multiplication swaps the A group, to a row of up to
 * twelve equal small cells. ShowBigDots and ShowSmallDots only choose a Resources sprite by dot
 * count and an opaque or clear color per cell. Awake must run before SetProblem, because every
 * other method reads the arrays it fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class LearningCardDotController : MonoBehaviour
{
    /// <summary>
    /// Each group has a big and a small container. Division leaves only the small FO container on,
    /// and multiplication leaves only the small A container on; every other container pair shows
    /// its big panel.
    /// </summary>
    private Image fOBigPanel;
    private Image fOSmallPanel;
    private Image sOBigPanel;
    private Image sOSmallPanel;
    private Image aBigPanel;
    private Image aSmallPanel;
    /// <summary>
    /// These arrays are ordered FO, SO, A, and SetActive switches each array as a whole.
    /// </summary>
    private Image[] bigPanels;
    private Image[] smallPanels;

    private Image learningFOB1;
    private Image learningFOB2;
    private Image learningFOB3;
    /// <summary>
    /// There are three cells per number, each holding up to ten dots, so ShowBigDots can draw
    /// values up to 30. Order matters because cell i shows the part of the number above i * 10.
    /// </summary>
    private Image[] learningFOBPanels;

    private Image learningFOS1;
    private Image learningFOS2;
    private Image learningFOS3;
    private Image learningFOS4;
    private Image learningFOS5;
    private Image learningFOS6;
    private Image learningFOS7;
    private Image learningFOS8;
    private Image learningFOS9;
    private Image learningFOS10;
    private Image learningFOS11;
    private Image learningFOS12;
    /// <summary>
    /// ShowSmallDots fills these twelve cells in the division layout. A cell gets dots only while
    /// its index is below the quantity passed in, so at most twelve groups appear.
    /// </summary>
    private Image[] learningFOSPanels;

    private Image learningSOB1;
    private Image learningSOB2;
    private Image learningSOB3;
    private Image[] learningSOBPanels;

    private Image learningSOS1;
    private Image learningSOS2;
    private Image learningSOS3;
    private Image learningSOS4;
    private Image learningSOS5;
    private Image learningSOS6;
    private Image learningSOS7;
    private Image learningSOS8;
    private Image learningSOS9;
    private Image learningSOS10;
    private Image learningSOS11;
    private Image learningSOS12;
    private Image[] learningSOSPanels;

    private Image learningAB1;
    private Image learningAB2;
    private Image learningAB3;
    private Image[] learningABPanels;

    private Image learningAS1;
    private Image learningAS2;
    private Image learningAS3;
    private Image learningAS4;
    private Image learningAS5;
    private Image learningAS6;
    private Image learningAS7;
    private Image learningAS8;
    private Image learningAS9;
    private Image learningAS10;
    private Image learningAS11;
    private Image learningAS12;
    /// <summary>
    /// ShowSmallDots fills these twelve cells in the multiplication layout of the answer.
    /// </summary>
    private Image[] learningASPanels;

    /// <summary>
    /// Find and GetComponent are chained with no checks, so a missing object or Image throws here.
    /// Each array is built after its members are assigned, because it holds the references current
    /// at that moment.
    /// </summary>
    private void Awake()
    {
      // big and small panel references
      fOBigPanel = ReferenceManager.Instance.Find("FOBigPanel").GetComponent<Image>();
      fOSmallPanel = ReferenceManager.Instance.Find("FOSmallPanel").GetComponent<Image>();
      sOBigPanel = ReferenceManager.Instance.Find("SOBigPanel").GetComponent<Image>();
      sOSmallPanel = ReferenceManager.Instance.Find("SOSmallPanel").GetComponent<Image>();
      aBigPanel = ReferenceManager.Instance.Find("ABigPanel").GetComponent<Image>();
      aSmallPanel = ReferenceManager.Instance.Find("ASmallPanel").GetComponent<Image>();
      bigPanels = new Image[]{fOBigPanel, sOBigPanel, aBigPanel};
      smallPanels = new Image[]{fOSmallPanel, sOSmallPanel, aSmallPanel};

      // learning FOB reference
      learningFOB1 = ReferenceManager.Instance.Find("LearningFOB1").GetComponent<Image>();
      learningFOB2 = ReferenceManager.Instance.Find("LearningFOB2").GetComponent<Image>();
      learningFOB3 = ReferenceManager.Instance.Find("LearningFOB3").GetComponent<Image>();
      learningFOBPanels = new Image[]{learningFOB1, learningFOB2, learningFOB3};

      // learning FOS reference
      learningFOS1 = ReferenceManager.Instance.Find("LearningFOS1").GetComponent<Image>();
      learningFOS2 = ReferenceManager.Instance.Find("LearningFOS2").GetComponent<Image>();
      learningFOS3 = ReferenceManager.Instance.Find("LearningFOS3").GetComponent<Image>();
      learningFOS4 = ReferenceManager.Instance.Find("LearningFOS4").GetComponent<Image>();
      learningFOS5 = ReferenceManager.Instance.Find("LearningFOS5").GetComponent<Image>();
      learningFOS6 = ReferenceManager.Instance.Find("LearningFOS6").GetComponent<Image>();
      learningFOS7 = ReferenceManager.Instance.Find("LearningFOS7").GetComponent<Image>();
      learningFOS8 = ReferenceManager.Instance.Find("LearningFOS8").GetComponent<Image>();
      learningFOS9 = ReferenceManager.Instance.Find("LearningFOS9").GetComponent<Image>();
      learningFOS10 = ReferenceManager.Instance.Find("LearningFOS10").GetComponent<Image>();
      learningFOS11 = ReferenceManager.Instance.Find("LearningFOS11").GetComponent<Image>();
      learningFOS12 = ReferenceManager.Instance.Find("LearningFOS12").GetComponent<Image>();
      learningFOSPanels = new Image[]{learningFOS1, learningFOS2, learningFOS3, learningFOS4, learningFOS5, learningFOS6, learningFOS7, learningFOS8, learningFOS9, learningFOS10, learningFOS11, learningFOS12};

      // learning SOB reference
      learningSOB1 = ReferenceManager.Instance.Find("LearningSOB1").GetComponent<Image>();
      learningSOB2 = ReferenceManager.Instance.Find("LearningSOB2").GetComponent<Image>();
      learningSOB3 = ReferenceManager.Instance.Find("LearningSOB3").GetComponent<Image>();
      learningSOBPanels = new Image[]{learningSOB1, learningSOB2, learningSOB3};

      // learning SOS reference
      learningSOS1 = ReferenceManager.Instance.Find("LearningSOS1").GetComponent<Image>();
      learningSOS2 = ReferenceManager.Instance.Find("LearningSOS2").GetComponent<Image>();
      learningSOS3 = ReferenceManager.Instance.Find("LearningSOS3").GetComponent<Image>();
      learningSOS4 = ReferenceManager.Instance.Find("LearningSOS4").GetComponent<Image>();
      learningSOS5 = ReferenceManager.Instance.Find("LearningSOS5").GetComponent<Image>();
      learningSOS6 = ReferenceManager.Instance.Find("LearningSOS6").GetComponent<Image>();
      learningSOS7 = ReferenceManager.Instance.Find("LearningSOS7").GetComponent<Image>();
      learningSOS8 = ReferenceManager.Instance.Find("LearningSOS8").GetComponent<Image>();
      learningSOS9 = ReferenceManager.Instance.Find("LearningSOS9").GetComponent<Image>();
      learningSOS10 = ReferenceManager.Instance.Find("LearningSOS10").GetComponent<Image>();
      learningSOS11 = ReferenceManager.Instance.Find("LearningSOS11").GetComponent<Image>();
      learningSOS12 = ReferenceManager.Instance.Find("LearningSOS12").GetComponent<Image>();
      learningSOSPanels = new Image[]{learningSOS1, learningSOS2, learningSOS3, learningSOS4, learningSOS5, learningSOS6, learningSOS7, learningSOS8, learningSOS9, learningSOS10, learningSOS11, learningSOS12};

      // learning AB reference
      learningAB1 = ReferenceManager.Instance.Find("LearningAB1").GetComponent<Image>();
      learningAB2 = ReferenceManager.Instance.Find("LearningAB2").GetComponent<Image>();
      learningAB3 = ReferenceManager.Instance.Find("LearningAB3").GetComponent<Image>();
      learningABPanels = new Image[]{learningAB1, learningAB2, learningAB3};

      // learning AS reference
      learningAS1 = ReferenceManager.Instance.Find("LearningAS1").GetComponent<Image>();
      learningAS2 = ReferenceManager.Instance.Find("LearningAS2").GetComponent<Image>();
      learningAS3 = ReferenceManager.Instance.Find("LearningAS3").GetComponent<Image>();
      learningAS4 = ReferenceManager.Instance.Find("LearningAS4").GetComponent<Image>();
      learningAS5 = ReferenceManager.Instance.Find("LearningAS5").GetComponent<Image>();
      learningAS6 = ReferenceManager.Instance.Find("LearningAS6").GetComponent<Image>();
      learningAS7 = ReferenceManager.Instance.Find("LearningAS7").GetComponent<Image>();
      learningAS8 = ReferenceManager.Instance.Find("LearningAS8").GetComponent<Image>();
      learningAS9 = ReferenceManager.Instance.Find("LearningAS9").GetComponent<Image>();
      learningAS10 = ReferenceManager.Instance.Find("LearningAS10").GetComponent<Image>();
      learningAS11 = ReferenceManager.Instance.Find("LearningAS11").GetComponent<Image>();
      learningAS12 = ReferenceManager.Instance.Find("LearningAS12").GetComponent<Image>();
      learningASPanels = new Image[]{learningAS1, learningAS2, learningAS3, learningAS4, learningAS5, learningAS6, learningAS7, learningAS8, learningAS9, learningAS10, learningAS11, learningAS12};
    }

  /// <summary>
  /// Any procedure other than "+", "-", "/" or "*" matches no branch and leaves the panels as they
  /// were.
  /// </summary>
  public void SetProblem(Problem problem)
  {
    if (problem.procedure == "+" || problem.procedure == "-")
    {
      SetAddSubtProblem(problem);
    }
    else if (problem.procedure == "/")
    {
      SetDivideProblem(problem);
    }
    else if (problem.procedure == "*")
    {
      SetMultiplyProblem(problem);
    }
  }

  /// <summary>
  /// Addition and subtraction use only big cells, with each number split into tens. For example, 14
  /// + 5 = 19 shows 10|4|clear, then 5|clear|clear, then 10|9|clear.
  /// </summary>
  private void SetAddSubtProblem(Problem problem)
  {
    // activate big panels, deactivate small panels
    SetActive(bigPanels, true);
    SetActive(smallPanels, false);

    ShowBigDots(learningFOBPanels, problem.first_operand);
    ShowBigDots(learningSOBPanels, problem.second_operand);
    ShowBigDots(learningABPanels, problem.answer);
  }

  /// <summary>
  /// Division draws the first operand as equal groups in the FO small cells. The second operand and
  /// the answer stay as big cells.
  /// </summary>
  private void SetDivideProblem(Problem problem)
  {
    // activate big panels, deactivate small panels
    SetActive(bigPanels, true);
    SetActive(smallPanels, false);

    // These two lines must come after the group-wide SetActive calls, which would otherwise
    // overwrite them.
    fOSmallPanel.gameObject.SetActive(true);
    fOBigPanel.gameObject.SetActive(false);

    // The number below 10 becomes the dots per cell. For 12 / 3 = 4 this draws 3 cells of 4 dots.
    // For 60 / 6 = 10 the answer is not below 10, so it draws 10 cells of 6 dots.
    if (problem.answer < 10)
    {
      ShowSmallDots(learningFOSPanels, problem.answer, problem.second_operand);
    }
    else
    {
      ShowSmallDots(learningFOSPanels, problem.second_operand, problem.answer);
    }

    ShowBigDots(learningSOBPanels, problem.second_operand);
    ShowBigDots(learningABPanels, problem.answer);
  }

  /// <summary>
  /// Multiplication keeps both factors as big cells and draws the product as equal small cells in
  /// the A group.
  /// </summary>
  private void SetMultiplyProblem(Problem problem)
  {
    // activate big panels, deactivate small panels
    SetActive(bigPanels, true);
    SetActive(smallPanels, false);

    // activate small panel for 'answer', and deactivate big panel for 'answer'
    aSmallPanel.gameObject.SetActive (true);
    aBigPanel.gameObject.SetActive (false);

    ShowBigDots(learningFOBPanels, problem.first_operand);
    ShowBigDots(learningSOBPanels, problem.second_operand);

    // The factor below 10 becomes the dots per cell and the other factor the cell count. So 3 * 4
    // draws 4 cells of 3 dots, and 12 * 2 draws 12 cells of 2 dots.
    if (problem.first_operand < 10)
    {
      ShowSmallDots(learningASPanels, problem.first_operand, problem.second_operand);
    }
    else
    {
      ShowSmallDots(learningASPanels, problem.second_operand, problem.first_operand);
    }
  }

  /// <summary>
  /// Each Image's GameObject is toggled, which also hides or shows its children.
  /// </summary>
  private void SetActive(Image[] array, bool active)
  {
    foreach(Image img in array){
      img.gameObject.SetActive(active);
    }
  }
  /// <summary>
  /// Cell i gets number - 10 * i, clamped to 0..10. For 23 over three cells that gives 10, 10 and
  /// 3; for 7 it gives 7, 0 and 0. Anything past 10 * array.Length is not drawn.
  /// </summary>
  private void ShowBigDots(Image[] array, int number)
  {
    for (int i = 0; i < array.Length; i++)
    {
      int value = number;
      Image panel = array[i];
      // Cells past the number get 0 instead of a negative count.
      value = Mathf.Max(0, value - (i * 10));
      int toolValue = (value < 10) ? value : 10;
      // The sprite name ends in the dot count, so each count from 0 to 10 needs its own sprite
      // under Resources.
      panel.sprite = Resources.Load<Sprite>("Images/LearningCardCells/" + "learningcards-bigcells-" + toolValue);

      // The first cell stays white even at 0, so a zero still shows one empty cell. Later empty
      // cells become fully transparent.
      if ((i > 0) && (toolValue == 0))
      {
        panel.color = Color.clear;
      }
      else
      {
        panel.color = Color.white;
      }
    }
  }
  /// <summary>
  /// The first quantity cells get value dots each, and the rest get the zero-dot sprite.
  /// Transparency depends only on value: if value is nonzero, cells past quantity stay white with
  /// the empty sprite. If value is 0, every cell after the first is cleared.
  /// </summary>
  private void ShowSmallDots(Image[] array, int value, int quantity)
  {
    for (int i = 0; i < array.Length; i++)
    {
      Image panel = array[i];
      if (i >= quantity)
      {
        panel.sprite = Resources.Load<Sprite>("Images/LearningCardCells/" + "learningcards-bigcells-" +  0);
      }
      else
      {
        panel.sprite = Resources.Load<Sprite>("Images/LearningCardCells/" + "learningcards-bigcells-" + value);
      }

      if ((i > 0) && (value == 0))
      {
        panel.color = Color.clear;
      }
      else
      {
        panel.color = Color.white;
      }
    }
  }
}
