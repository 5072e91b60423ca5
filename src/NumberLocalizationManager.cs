/*
 * Converts a whole number given as a decimal string into localized words, using translation keys
 * looked up through the LocalizationManager singleton. LocalizationNumber is the entry point and
 * picks a helper by digit count. TranslateTenNumber and TranslateHunderdsNumber build phrases from
 * the Ones and Tens word tables. The joiner table, filled once during Awake, holds the word placed
 * between a tens word and a ones word for the current language.
 */
using System.Collections;
using UnityEngine;

public class NumberLocalizationManager : Singleton<NumberLocalizationManager>
{
	/// <summary>
	/// Maps a LanguageType to the joiner text, for example SPANISH to "Y". A Hashtable lookup for a
	/// language that was never added yields null, which string concatenation turns into an empty
	/// string.
	/// </summary>
	private Hashtable TensAndOneJoiner;

	public override void Awake()
	{
		// The base singleton setup runs before Init, so the joiner table exists before any sample
		// conversion below uses it.
		base.Awake();
		Init();
	}

	private void Init()
	{
		TensAndOneJoiner = new Hashtable();
		TensAndOneJoiner.Add(LanguageType.ENGLISH, string.Empty);
		TensAndOneJoiner.Add(LanguageType.SPANISH, "Y");
		// Logs sample conversions through the Unity console; each one also needs
		// LocalizationManager's instance and current language to be available at this point.
		string str = LocalizationNumber("0");
		print("0 = " + str);
		print("10 = " + LocalizationNumber("10"));
		print("100 = " + LocalizationNumber("100"));
		print("25 = " + LocalizationNumber("25"));
		print("35 = " + LocalizationNumber("35"));
	}

	public string LocalizationNumber(string number)
	{
		string strLocalization = string.Empty;

		if (number == "0")
		{
			return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Zero");
		}

		double doubleValue = System.Convert.ToDouble(number);

		if (doubleValue > 0)
		{
			int numberLength = number.Length;
			// Dispatch uses the string length, not the numeric value, so "7" goes to Ones, "25"
			// goes to the tens path and "100" goes to the hundreds path.
			switch (numberLength)
			{
				case 1:
					strLocalization = Ones(number);
					break;
				case 2:
					strLocalization = TranslateTenNumber(number);
					break;
				case 3:
					strLocalization = TranslateHunderdsNumber(number);
					break;
			}
		}

		return strLocalization;
	}

	private int GetIntFromStringByIndex(int indexNo, string strs)
	{
		// Reads one character as a single digit, for example index 1 of "35" gives 5.
		return int.Parse(strs[indexNo].ToString());
	}

	private string TranslateTenNumber(string number)
	{
		string translationString = string.Empty;

		// Values up to 30 have their own keys in Tens. Above that, the phrase is built from parts,
		// for example 35 becomes the Thirty word, a space, the joiner, a space and the Five word.
		// For 40 the ones digit is 0, so only the Forty word is returned.
		if (int.Parse(number) > 30)
		{
			int firstIndex = GetIntFromStringByIndex(0, number);
			int secondIndex = GetIntFromStringByIndex(1, number);
			translationString = (firstIndex <= 2) ? string.Empty : Tens(firstIndex + "0");
			translationString += (secondIndex < 1) ? string.Empty : " " + TensAndOneJoiner[Singleton<LocalizationManager>.Instance.CurrentSelectLangauageType] + " " + Ones(secondIndex.ToString());
		}
		else
		{
			translationString = Tens(number);
		}
		Debug.Log(translationString);

		return translationString;
	}

	private string TranslateHunderdsNumber(string number)
	{
		string translationString = string.Empty;

		// Takes the last two digits. For example "125" gives "25", which goes to
		// TranslateTenNumber. "105" gives "05", which goes to Ones as 5. "100" gives "00", which
		// selects the plain Onehundred key. The first digit is not read.
		string secondPortionOfHundred = number.Substring(1, 2);

		if(int.Parse(secondPortionOfHundred) <= 0)
		{
			translationString = string.Empty + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Onehundred");
		}
		else if (int.Parse(secondPortionOfHundred) >=1 && int.Parse(secondPortionOfHundred) <= 9)
		{
			translationString = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("OnehundredAnd") + " " + Ones(secondPortionOfHundred);
		}
		else
		{
			translationString = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("OnehundredAnd") + " " + TranslateTenNumber(secondPortionOfHundred);
		}

		return translationString;
	}

	private static string Ones(string digit)
	{
		// Returns an empty string for any value outside 1 to 9, including 0.
		var d = System.Convert.ToInt32(digit);

		var s = string.Empty;

		switch (d)
		{
			case 1:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("One");
				break;
			case 2:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Two");
				break;
			case 3:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Three");
				break;
			case 4:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Four");
				break;
			case 5:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Five");
				break;
			case 6:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Six");
				break;
			case 7:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Seven");
				break;
			case 8:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Eight");
				break;
			case 9:
				s = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Nine");
				break;
		}
		return s;
	}

	private static string Tens(string digit)
	{
		// Covers 10 to 30 one by one, then only the round tens from 40 to 90. Any other value
		// returns null.
		var d = System.Convert.ToInt32(digit);
		string name = null;

		switch (d)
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
				name =  Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Thirteen");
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
			case 21:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentyone");
				break;
			case 22:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentytwo");
				break;
			case 23:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentythree");
				break;
			case 24:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentyfour");
				break;
			case 25:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentyfive");
				break;
			case 26:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentysix");
				break;
			case 27:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentyseven");
				break;
			case 28:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentyeight");
				break;
			case 29:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Twentynine");
				break;
			case 30:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Thirty");
				break;
			case 40:
				name = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Forty");
				break;
			case 50:
				name =Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Fifty");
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
		}
		return name;
	}
}
