/*
 * Holds an ok flag and a wait_time value kept as text.
 */
using UnityEngine;
public class TimeReceiver
{
  public bool ok;
  public string wait_time;
}
