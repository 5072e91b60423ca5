/*
 * Makes a team bubble flicker by randomly changing its material's "_Brightness" value in a
 * repeating pattern: three quick changes 0.05 seconds apart, then a random pause. Recolor chooses
 * from a bright set or a dim set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CaptureTheFlagTeamBubbleFlicker : MonoBehaviour {

  private Coroutine flickerCoroutine;
  private SpriteRenderer spriteRenderer;
  private Material material;
  private float originalBrightness;

  void Awake(){
  }

  void Start(){
  }

  void OnDisable(){
  }

  IEnumerator Flicker(){
    yield return new WaitForSeconds (1);
    // The starting brightness is saved after a one-second delay, before the loop first changes it.
    originalBrightness = material.GetFloat ("_Brightness");
    while (true) {
      yield return new WaitForSeconds (0.05f);
      Recolor (true);
      yield return new WaitForSeconds (0.05f);
      Recolor (false);
      yield return new WaitForSeconds (0.05f);
      Recolor (true);
      // The integer overload of Random.Range excludes its upper bound, so the pause is 0 to 4
      // whole seconds.
      yield return new WaitForSeconds (UnityEngine.Random.Range (0,5));
      Recolor (false);
    }
  }

  void Recolor(bool light){
    //1.0, brighten up more to 2.0 max
    List<float> percents;
    if (light) {
      percents = new List<float> { 1.4f, 1.6f, 1.8f, 2.0f };
    } else {
      percents = new List<float> { 0.9f, 1.0f, 1.1f, 1.2f };
    }
    // The index is drawn from 0 up to, but not including, Count, so each of the four values can be
    // picked.
    int randomPercent = UnityEngine.Random.Range (0, percents.Count);
    float newBrightness = percents [randomPercent];
    material.SetFloat ("_Brightness", newBrightness);
  }
}
