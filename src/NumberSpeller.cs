/*
 * Spells numbers and arithmetic operators as words, taking each word from LocalizationManager
 * translation keys. The public overloads all lead into ChangeToWords. That method splits the text
 * at the decimal point, sends the whole part to the recursive TranslateWholeNumber, and reads the
 * fractional digits one at a time through TranslateCents. TranslateWholeNumber splits a number at
 * its top group (hundred, thousand, million or billion) and recurses on both sides until pieces
 * reach Tens or Ones. The joining words point, and, Cents and Only are literal English, not
 * translation keys.
 */
using System;

public class NumberSpeller
{
	/// <summary>
	/// Accepts both ASCII and display symbols for multiplication and division, the same symbols
	/// Problem.prettyProcedure produces. Any other string yields the literal "[unknown]".
	/// </summary>
	public static string ConvertProcedureToWords(string procedure) {
		if (procedure == "+") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Plus");
	  } else if (procedure == "-") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Minus");
	  } else if (procedure == "*" || procedure =="×") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Times");
	  } else if (procedure == "/" || procedure == "÷") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("DividedBy");
	  }
	  return "[unknown]";
	}

	public static string ChangeNumericToWords(double numb)
	{
			//Special case for zero.
			if (numb == 0) {
				// Needed because TranslateWholeNumber returns an empty string for any value not
				// above zero.
				return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Zero");
			}
			string num = numb.ToString();
			return ChangeToWords(num, false);
	}

	public static string ChangeCurrencyToWords(string numb)
	{
	    return ChangeToWords(numb, true);
	}

	/// <summary>
	/// This overload has no zero check, so "0" comes back as whitespace only: the empty
	/// whole-number part is still put into the format string.
	/// </summary>
	public static string ChangeNumericToWords(string numb)
	{
	    return ChangeToWords(numb, false);
	}

	public static string ChangeCurrencyToWords(double numb)
	{
	    return ChangeToWords(numb.ToString(), true);
	}


	/// <summary>
	/// Builds "{whole} {joiner}{digits} {ending}". For "12.05" as a plain number, whole is "12" and
	/// points is "05". Convert.ToInt32 gives 5 &gt; 0, so the result is the word for twelve, then
	/// point, then " Zero Five", then a trailing space. As currency, "12.50" yields twelve, and, "
	/// Five Zero", Cents Only.
	/// </summary>
	private static string ChangeToWords(string numb, bool isCurrency)
	{
		var val = string.Empty;
		string wholeNo = numb;
		string points = string.Empty;
		string andStr = string.Empty;
		string pointStr = string.Empty;
		string endStr = !isCurrency? string.Empty : "Only";
		try
		{
				int decimalPlace = numb.IndexOf(".");
				// Only the first '.' counts, and only when it is not the first character.
				if (decimalPlace > 0)
				{
						wholeNo = numb.Substring(0, decimalPlace);
						points = numb.Substring(decimalPlace + 1);
						// A fraction of all zeros such as "00" is dropped. A fraction too long for
						// Int32 throws, and the empty catch then leaves val as an empty string.
						if (Convert.ToInt32(points) > 0)
						{
						    andStr = !isCurrency ? "point" : "and";// just to separate whole numbers from points/cents
								endStr = !isCurrency? string.Empty : "Cents " + endStr;
								pointStr = TranslateCents(points);
						}
				}
				// TranslateCents puts a space before each digit word, which is why {1}{2} need no
				// separator between them.
				val = string.Format("{0} {1}{2} {3}", TranslateWholeNumber(wholeNo).Trim(), andStr, pointStr, endStr);
		}
		catch
		{
		}
		return val;
	}

	/// <summary>
	/// Zero, negative values and strings longer than ten characters all give an empty string. Any
	/// parse failure is caught and also yields an empty result.
	/// </summary>
	private static string TranslateWholeNumber(string number)
	{
		string word = string.Empty;
		try
		{
		    bool beginsZero = false;//tests for 0XX
		    bool isDone = false;//test if already translated
		    double dblAmt = (Convert.ToDouble(number));
		    if (dblAmt > 0)
		    {//test for zero or digit zero in a nuemric
		        beginsZero = number.StartsWith("0");

		        int numDigits = number.Length;
		        int pos = 0;//store digit grouping
		        string place = string.Empty;//digit grouping name:hundres,thousand,etc...
		        // pos is the count of leading digits in the top group. For 3 digits it is 3%3+1 =
		        // 1. For 4, 5 or 6 digits it is 1, 2 or 3. For 7 to 9 digits it is again 1 to 3,
		        // and for 10 digits it is 1.
		        switch (numDigits)
		        {
		            case 1://ones' range
		                word = Ones(number);
		                isDone = true;
		                break;
		            case 2://tens' range
		                word = Tens(number);
		                isDone = true;
		                break;
		            case 3://hundreds' range
		                pos = (numDigits % 3) + 1;
		                place = " Hundred ";
		                break;
		            case 4://thousands' range
		            case 5:
		            case 6:
		                pos = (numDigits % 4) + 1;
		                place = " Thousand ";
		                break;
		            case 7://millions' range
		            case 8:
		            case 9:
		                pos = (numDigits % 7) + 1;
		                place = " Million ";
		                break;
		            case 10://Billions's range
		                pos = (numDigits % 10) + 1;
		                place = " Billion ";
		                break;
		            default:
		                isDone = true;
		                break;
		        }
		        if (!isDone)
		        {//if transalation is not done, continue...(Recursion comes in now!!)
		            // Example "1234": pos 1 gives One + Thousand + TranslateWholeNumber("234").
		            // That call gives Two + Hundred + Tens("34"), so the result reads One Thousand
		            // Two Hundred Thirty Four. For "1000", the right part "000" translates to
		            // empty, leaving One Thousand.
		            word = TranslateWholeNumber(number.Substring(0, pos)) + place + TranslateWholeNumber(number.Substring(pos));
		            //check for leading zeros
		            if (beginsZero) word = " and " + word.Trim();
		        }
		        //ignore digit grouping names
		        if (word.Trim().Equals(place.Trim())) word = string.Empty;
		    }
		}
		catch { }
		return word.Trim();
	}

	/// <summary>
	/// 10 to 19 and the multiples of ten have their own keys. Other positive two-digit values are
	/// split, so "47" becomes Tens("40") + " " + Ones("7").
	/// </summary>
	private static string Tens(string digit)
	{
		int digt = Convert.ToInt32(digit);
		string name = null;
		switch (digt)
		{
		    case 10:
		        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Ten");
		        break;
		    case 11:
		        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Eleven");
		        break;
		    case 12:
		        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twelve");
		        break;
		    case 13:
		         name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Thirteen");
		        break;
		    case 14:
		         name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Fourteen");
		        break;
		    case 15:
		         name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Fifteen");
          break;
		    case 16:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Sixteen");
          break;
        case 17:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Seventeen");
        break;
      case 18:
        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Eighteen");
        break;
      case 19:
        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Nineteen");
        break;
      case 20:
        name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twenty");
        break;
		    case 30:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Thirty");
        break;
		    case 40:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Forty");
        break;
		    case 50:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Fifty");
        break;
		    case 60:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Sixty");
        break;
		    case 70:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Seventy");
        break;
		    case 80:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Eighty");
        break;
		    case 90:
          name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Ninety");
        break;
		    default:
		        // A leading zero such as "05" recurses into Tens("00"), which returns null.
		        // Concatenation treats null as empty, so the result is " Five", and
		        // TranslateWholeNumber trims it.
		        if (digt > 0)
		        {
		            name = Tens(digit.Substring(0, 1) + "0") + " " + Ones(digit.Substring(1));
		        }
		        break;
		}
		return name;
	}

	/// <summary>
	/// Only 1 to 9 map to words. Zero or any other value returns an empty string, which is why
	/// TranslateCents handles zero itself.
	/// </summary>
	private static string Ones(string digit)
	{
	    int digt = Convert.ToInt32(digit);
	    string name = string.Empty;
	    switch (digt)
	    {
	        case 1:
	            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("One");
	            break;
	        case 2:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Two");
	            break;
	        case 3:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Three");
	            break;
	        case 4:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Four");
	            break;
	        case 5:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Five");
	            break;
	        case 6:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Six");
	            break;
	        case 7:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Seven");
	            break;
	        case 8:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Eight");
	            break;
	        case 9:
            name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Nine");
	            break;
	    }
	    return name;
	}

	/// <summary>
	/// Spells each fractional digit separately, each word preceded by a space, so "05" becomes "
	/// Zero Five".
	/// </summary>
	private static string TranslateCents(string cents)
	{
	    string cts = string.Empty;
	    string digit = string.Empty;
	    string engOne = string.Empty;
	    for (int i = 0; i < cents.Length; i++)
	    {
	        digit = cents[i].ToString();
	        if (digit.Equals("0"))
	        {
            engOne = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Zero");
	        }
	        else
	        {
	            engOne = Ones(digit);
	        }
	        cts += " " + engOne;
	    }
	    return cts;
	}
}
