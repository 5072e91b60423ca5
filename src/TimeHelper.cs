/*
 * Formats a count of seconds as minutes:seconds text, padding the seconds to two digits, so 125
 * gives "2:05".
 */
using System;

public class TimeHelper
{
	public static String SecondsToDisplay(int totalSeconds) {
	  int minutes = totalSeconds / 60;
	  int seconds = totalSeconds % 60;
	  String secString = seconds >= 10 ? seconds.ToString() : ("0" + seconds.ToString());
	  return minutes.ToString() + ":" + secString;
	}

  /// <summary>
  /// Rounds to hundredths first, so 65.257 becomes 65.26 and shows as "1:05.26". The "#.##" format
  /// drops the leading zero and prints nothing for a zero fraction, so 65.0 shows as "1:05".
  /// </summary>
  public static String SecondsToDisplay(double totalSeconds) {
    totalSeconds = Math.Round(totalSeconds, 2);
    int minutes = (int)(totalSeconds / 60);
    int seconds = (int)(totalSeconds % 60);
    double milliseconds = (totalSeconds - (int)totalSeconds);
    String secString = seconds >= 10 ? seconds.ToString() : ("0" + seconds.ToString());
    return minutes.ToString() + ":" + secString + milliseconds.ToString("#.##");
  }
}
