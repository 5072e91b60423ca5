/*
 * Turns a scored attempt into a stack of floating text labels and shows them through pooled label
 * objects. SpawnMathProblemLabels builds an ordered list of PointsLabelAttributes from the current
 * sprint data: points, then a speed rating, then mastery messages. SpawnLabel hands that list to a
 * reused or new label, whose PointsLabelLifespan displays it. Two pools are kept, one for labels
 * parented to a canvas and one for world labels parented to the player. The quality level comes
 * from the QualityController on Awake and again at the end of the frame after each enable; Low
 * quality suppresses only the small points label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointsLabelSpawner : MonoBehaviour, IQualitySubscriber
{
    public GameObject player;
    private GameObject pointsLabelCanvasPrefab;
    private GameObject pointsLabelWorldPrefab;
    private Quality quality;
    /// <summary>
    /// Keys are pooled label instances and values are their cached Rigidbody2D. Entries are never
    /// removed, so each pool grows to the largest number of labels alive at one time.
    /// </summary>
    private Dictionary<GameObject, Rigidbody2D> prefabCanvasPool = new Dictionary<GameObject, Rigidbody2D>();
    private Dictionary<GameObject, Rigidbody2D> prefabWorldPool = new Dictionary<GameObject, Rigidbody2D>();
    public float scaleFactor = 1f;

    public void Awake()
    {
        pointsLabelWorldPrefab = (GameObject)Resources.Load("Prefabs/PointsLabelWorld", typeof(GameObject));
        pointsLabelCanvasPrefab = (GameObject)Resources.Load("Prefabs/PointsLabel", typeof(GameObject));
        QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
    }

    private void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    /// <summary>
    /// Re-reads the quality at the end of the frame after each enable, so the stored level matches
    /// the controller after the object is re-enabled.
    /// </summary>
    private IEnumerator OnEnableAction()
    {
        yield return new WaitForEndOfFrame();
        QualityChanged(Singleton<QualityController>.Instance.GetQuality());
    }

    public void SpawnMathProblemLabels(Vector3 spawnPosition, Canvas displayCanvas, int points, Attempt attempt, int offsetX = 0, int offsetY = 0, float sizeMultiplyer = 1.0f, float speedMultiplier = 1f, bool spawnOnCanvas = true) {
        // Returns without spawning anything when the canvas or the attempt is null, after sending
        // a report through JavaScriptCommunicator.
        if(displayCanvas == null || attempt == null) {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: PointsLabelSpawner.SpawnMathProblemLabels() spawnposition, displaycanvas or attempt is null");
            return;
        }

        Problem problem = Singleton<Data>.Instance.currentSprint.GetProblemById(attempt.problem_id);

        // All three mastery values are compared against 7 below. startingMastery decides whether
        // any extra labels are added, and currentMastery picks which one is shown.
        int startingMastery = Singleton<Data>.Instance.currentSprint.StartingMastery(problem);
        int currentMastery = Singleton<Data>.Instance.currentSprint.CurrentMastery(problem);
        int learningCardsUnlocked = Singleton<Data>.Instance.currentSprint.LearningCardsUnlocked(problem);

        List<PointsLabelAttributes> pointsLabelAttributes = new List<PointsLabelAttributes>();

        //Points, it only counts this one. THIS MUST ALWAYS EXIST!
        pointsLabelAttributes.Add(new PointsLabelAttributes("<sprite=0> " + points.ToString(), (int)(220 * sizeMultiplyer), SyneZa.BMColor.SystemBlue(), 0.5f));

        // An incorrect attempt returns here, before SpawnLabel, so nothing at all is spawned for
        // it, not even the points label.
        if (attempt.correct == false) {
            return;
        }

        // Weights 1, 2 and 3 add the Good, Fast or SuperFast label; any other weight adds no
        // rating label.
        switch (attempt.weight) {
            case 1:
                pointsLabelAttributes.Add(new PointsLabelAttributes(LocalizationManager.Instance.GetCurrentTranslation("Good"), (int)(160 * sizeMultiplyer), SyneZa.BMColor.SystemWhite(), 1.0f));
                break;
            case 2:
                pointsLabelAttributes.Add(new PointsLabelAttributes(LocalizationManager.Instance.GetCurrentTranslation("Fast"), (int)(160 * sizeMultiplyer), SyneZa.BMColor.SystemWhite(), 1.0f));
                break;
            case 3:
                pointsLabelAttributes.Add(new PointsLabelAttributes(LocalizationManager.Instance.GetCurrentTranslation("SuperFast"), (int)(160 * sizeMultiplyer), SyneZa.BMColor.SystemWhite(), 1.0f));
                break;
        }

        // No more labels if the problem has been mastered already in previous sprints
        if (startingMastery < 7) {
            // Built only when the problem started below mastery 7. For example, 40 total problems
            // with 12 mastered gives "28 ", followed by the translated phrase and the next level
            // spelled out.
            string leftUntilPhrase = 
                (Singleton<Data>.Instance.currentStatistics.total_problems_count - Singleton<Data>.Instance.currentSprint.MasteredTotal()).ToString() + " " + 
                LocalizationManager.Instance.GetCurrentTranslation("ProblemsLeftUntil") + " " + 
                Singleton<Data>.Instance.currentStatistics.NextLevelSpelledOut();


            // The problem's displayed-mastery flag makes the Mastered, learning-card and
            // problems-left labels appear once per problem, on the first correct attempt that
            // reaches mastery 7 or more. Otherwise, mastery 3 shows SemiMastered, and any other
            // value below 7 shows a percentage: mastery 5 gives (int)(5/7f*100) = 71%. Mastery of
            // 7 or more whose flag is already set adds nothing.
            if (currentMastery >= 7 && problem.GetDisplayedMastery() == false) {
                problem.SetDisplayedMastery(true);
                //Show Mastered
                pointsLabelAttributes.Add(new PointsLabelAttributes("<sprite=1>" + LocalizationManager.Instance.GetCurrentTranslation("Mastered"), (int)(160 * sizeMultiplyer), SyneZa.BMColor.SystemGreen(), 1f));

                //Learning Cards
                if (learningCardsUnlocked > 0)
                {
                    pointsLabelAttributes.Add(new PointsLabelAttributes("+" + learningCardsUnlocked.ToString() + " " + LocalizationManager.Instance.GetCurrentTranslation("LearningCard" + (learningCardsUnlocked != 2 ? "" : "s")), (int)(140 * sizeMultiplyer), SyneZa.BMColor.SystemBlue(), 1.5f));
                }

                pointsLabelAttributes.Add(new PointsLabelAttributes(leftUntilPhrase, (int)(100 * sizeMultiplyer), SyneZa.BMColor.SystemGreen(), 2f));

            } else if (currentMastery == 3) {
                //Show Semi Mastered
                pointsLabelAttributes.Add(new PointsLabelAttributes("<sprite=2> " + LocalizationManager.Instance.GetCurrentTranslation("SemiMastered"), (int)(160 * sizeMultiplyer), SyneZa.BMColor.CharacterBlue(), 1f));
            } else if (currentMastery < 7) {
                //Show Mastered
                pointsLabelAttributes.Add(new PointsLabelAttributes(LocalizationManager.Instance.GetCurrentTranslation("ProblemsIs") +
                    " \n" + ((int)((currentMastery / 7f) * 100f)).ToString() + "%" + LocalizationManager.Instance.GetCurrentTranslation("Mastered") + "<sprite=3>", (int)(110 * sizeMultiplyer), SyneZa.BMColor.SystemWhite(), 2f));
            }
        }

        // The array keeps the labels in the order they were added.
        SpawnLabel(pointsLabelAttributes.ToArray(), spawnPosition, displayCanvas, offsetX, offsetY, speedMultiplier, spawnOnCanvas);
    }

    public void SpawnMathProblemLabels(GameObject spawnObj, Canvas displayCanvas, int points, Attempt attempt, int offsetX = 0, int offsetY = 0)
    {
        // Convenience overload: uses the object's position and default size and speed, and always
        // spawns on the canvas.
        SpawnMathProblemLabels(spawnObj.transform.position, displayCanvas, points, attempt, offsetX, offsetY, 1f, 1f);
    }

    private void SpawnLabel(PointsLabelAttributes[] attributes, Vector3 spawnPosition, Canvas displayCanvas, int offsetX, int offsetY, float speedMultiplier = 1f, bool spawnOnCanvas = true) {
        // The pooled object comes back active with zero velocity; its attributes are assigned
        // before Display is called.
        GameObject cloneGO = GetInactiveObject(spawnOnCanvas);

        TMPro.TextMeshProUGUI tmPro = cloneGO.GetComponent<TMPro.TextMeshProUGUI>();
        PointsLabelLifespan pointsLabelLifespan = cloneGO.GetComponent<PointsLabelLifespan>();
        pointsLabelLifespan.pointsLabelAttributes = attributes;

        // Position is set before SetParent, which by default keeps the world position, so the
        // offsets apply in world space rather than relative to the new parent.
        cloneGO.transform.position = new Vector3(spawnPosition.x + offsetX, spawnPosition.y + offsetY, spawnPosition.z);
        if (spawnOnCanvas) {
            cloneGO.transform.SetParent(displayCanvas.transform);
        } else {
            cloneGO.transform.SetParent(player.transform);
        }

        pointsLabelLifespan.Display(speedMultiplier);
    }

    public void SpawnLittleLabelOnObject(GameObject spawnObj, Canvas displayCanvas, int points, int offsetX = 0, int offsetY = 0) {

        // Only this small label is skipped on Low quality; SpawnMathProblemLabels ignores the
        // quality level.
        if (quality == Quality.Low) {
            return;
        }

        PointsLabelAttributes pointsLabel = new PointsLabelAttributes("<sprite=0> " + points.ToString(), 120, SyneZa.BMColor.SystemBlue(), 2f);
        this.SpawnLabel(new PointsLabelAttributes[] { pointsLabel }, spawnObj.transform.position, displayCanvas, offsetX, offsetY);
    }

    //Private helper method
    private GameObject GetInactiveObject(bool spawnOnCanvas)
    {
        // Reuses the first pooled label that is inactive in the hierarchy. A label under an
        // inactive parent also counts as inactive and is taken and reparented by SpawnLabel.
        if (spawnOnCanvas) {        
            foreach (KeyValuePair<GameObject, Rigidbody2D> i in prefabCanvasPool)
            {
                if (!(i.Key.activeInHierarchy))
                {
                    i.Key.gameObject.SetActive(true);
                    // absolutely necessary so the text does not stay where it was created
                    i.Value.velocity = new Vector2(0.0f, 0.0f);
                    return i.Key;
                }
            }
            //If the for loop didn't find any inactive objects then create a new one and add it to the pool
            GameObject newPointsLabelCanvas = UnityEngine.Object.Instantiate(pointsLabelCanvasPrefab, Vector3.zero, Quaternion.identity);
            // Canvas labels get scaleFactor on x and y.
            newPointsLabelCanvas.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1.0f);
            prefabCanvasPool.Add(newPointsLabelCanvas, newPointsLabelCanvas.GetComponent<Rigidbody2D>());
            return newPointsLabelCanvas;
        } else {
            foreach (KeyValuePair<GameObject, Rigidbody2D> i in prefabWorldPool) {
                if (!(i.Key.activeInHierarchy)) {
                    i.Key.gameObject.SetActive(true);
                    // absolutely necessary so the text does not stay where it was created
                    i.Value.velocity = new Vector2(0.0f, 0.0f);
                    return i.Key;
                }
            }
            //If the for loop didn't find any inactive objects then create a new one and add it to the pool
            GameObject newPointsLabelWorld = UnityEngine.Object.Instantiate(pointsLabelWorldPrefab, Vector3.zero, Quaternion.identity);
            // World labels get eleven times scaleFactor; for example, scaleFactor 1 gives 11.
            newPointsLabelWorld.transform.localScale = new Vector3(scaleFactor*11f, scaleFactor*11f, 1.0f);
            prefabWorldPool.Add(newPointsLabelWorld, newPointsLabelWorld.GetComponent<Rigidbody2D>());
            return newPointsLabelWorld;
        }
    }

    public void QualityChanged(Quality quality)
    {
        // Only stores the level; SpawnLittleLabelOnObject reads it on each call.
        if (this.quality == quality)
        {
            return;
        }
        this.quality = quality;
    }
}
