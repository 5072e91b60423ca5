/*
 * Holds a palette of named colors, each returned as a new UnityEngine Color. Components are
 * written as 0–255 values divided by 255 to fit Unity's 0–1 range, so 128f / 255f is about 0.502.
 * Colors built with the three-argument constructor get alpha 1, the same as passing 255f / 255f.
 * CharacterColorFromString and RandomCharacterColorString tie the palette to color names such as
 * Student's "Green" default.
 */
using UnityEngine;

namespace SyneZa
{
  /// <summary>
  /// Green, Blue and Orange repeat the RGB values of SystemGreen, SystemBlue and SystemOrange.
  /// Changing one member of a pair leaves the other as it was.
  /// </summary>
  public class BMColor
  {
    // Studio Colors
    public static Color SystemGreen()
    {
      // c ) 213 249 128
      return new Color(213f / 255f, 249f / 255f, 128f / 255f, 255f / 255f);
    }

    public static Color SystemBlue()
    {
      return new Color(166f / 255f, 233f / 255f, 255f / 255f, 255f / 255f);
    }

    public static Color SystemOrange()
    {
      return new Color(255f / 255f, 158f / 255f, 84f / 255f, 255f / 255f);
    }

    public static Color SystemPurple()
    {
      return new Color(212f / 255f, 183f / 255f, 255f / 255f, 255f / 255f);
    }

    public static Color SystemWhite()
    {
      return new Color(240f / 255f, 240f / 255f, 240f / 255f, 255f / 255f);
    }

    public static Color Blue()
    {
      return new Color(166f / 255f, 233f / 255f, 255f / 255f);
    }

    public static Color CharacterBlue()
    {
      return new Color(85f / 255f, 194f / 255f, 255f / 255f);
    }

    public static Color SpaceBlue()
    {
      return new Color(67f / 255f, 61f / 255f, 153f / 255f);
    }

    public static Color SpaceBackgroundBlue()
    {
      // second half of gradient used in games
      return new Color(54f / 255f, 57f / 255f, 89f / 255f);
    }

    public static Color Orange()
    {
      return new Color(255f / 255f, 158f / 255f, 84f / 255f);
    }

    public static Color Green()
    {
      // c ) 213 249 128
      return new Color(213f / 255f, 249f / 255f, 128f / 255f);
    }

    public static Color Red()
    {
      //Red: 255 49 49 

      return new Color(255f / 255f, 49f / 255f, 49f / 255f, 255f / 255f);
    }

    public static Color SeaGreen()
    {
      //Sea Green: 21 249 144 
      return new Color(21f / 255f, 249f / 255f, 144f / 255f, 255f / 255f);
    }

    /// <summary>
    /// The first component is an int literal, but dividing by 255f still yields a float, so 234 /
    /// 255f is about 0.918.
    /// </summary>
    public static Color Pink()
    {
      //Pink: 234 67 123

      return new Color(234 / 255f, 67f / 255f, 123f / 255f, 255f / 255f);
    }

    /// <summary>
    /// An alpha of 127/255 is just under one half, so about half of what lies behind shows through.
    /// </summary>
    public static Color WhiteAlpha()
    {
      // Typically used as Alpha for only grouping material
      return new Color(1f, 1f, 1f, 127f / 255f);
    }

    public static Color GreyAlpha()
    {
      // Grey Transparency

      return new Color(1f, 1f, 1f, 50f / 255f);
    }


    public static Color DarkGreyPanelAlpha()
    {
      // Grey Transparency

      return new Color(36f / 255f, 36f / 255f, 36f / 255f, 114f / 255f);
    }

    public static Color BlueAlpha()
    {
      return new Color(166f / 255f, 233f / 255f, 255f / 255f, 168f / 255f);
    }

    public static Color CharacterBlueAlpha()
    {
      return new Color(85f / 255f, 194f / 255f, 255f / 255f, 168f / 255f);
    }


    /// <summary>
    /// The Laser colors are dark and fully opaque: every component is at most 42/255, about 0.16.
    /// </summary>
    public static Color LaserBlue()
    {
      return new Color(27f / 255f, 38f / 255f, 42f / 255f, 1f);
    }

    public static Color LaserGreen()
    {
      return new Color(36f / 255f, 42f / 255f, 22f / 255f, 1f);
    }

    public static Color LaserOrange()
    {
      return new Color(42f / 255f, 26f / 255f, 14f / 255f, 1f);
    }

    public static Color LaserPurple()
    {
      return new Color(35f / 255f, 30f / 255f, 42f / 255f, 1f);
    }

    public static Color LaserGrey()
    {
      return new Color(27f / 255f, 29f / 255f, 31f / 255f, 1f);
    }

    public static Color DarkBlue()
    {
      // panel back color
      return new Color(38f / 255f, 38f / 255f, 51f / 255f, 255f / 255f);
    }

    public static Color GreyBlueAlpha()
    {
      return new Color(51f / 255f, 59f / 255f, 77f / 255f, 150f / 255f);
    }

    /// <summary>
    /// Matching is exact and case-sensitive on Green, Pink and Orange. Any other value, including
    /// "Blue", null or "green", falls through to CharacterBlue.
    /// </summary>
    public static Color CharacterColorFromString(string color)
    {
      if (color == "Green")
      {
        return BMColor.Green();
      }
      else if (color == "Pink")
      {
        return BMColor.Pink();
      }
      else if (color == "Orange")
      {
        return BMColor.Orange();
      }
      else
      {
        return BMColor.CharacterBlue();
      }
    }

    /// <summary>
    /// Random.value lies in 0..1, and the cut points at 0.25, 0.50 and 0.75 give roughly equal
    /// odds; a value of 0.6 returns "Orange". Each result maps back through
    /// CharacterColorFromString, with "Blue" reaching it via the default branch.
    /// </summary>
    public static string RandomCharacterColorString()
    {
      float value = Random.value;
      if (value <= 0.25)
      {
        return "Green";
      }
      else if (value <= 0.50)
      {
        return "Pink";
      }
      else if (value <= 0.75)
      {
        return "Orange";
      }
      else
      {
        return "Blue";
      }
    }
  }
}
