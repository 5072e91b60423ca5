/*
 * Automates the student login screen: it loads the login scene, fills in the username and password
 * fields, and presses the login button. It then waits for the dashboard mission panel, opens the
 * agent panel through its navigation button, and waits for that panel too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginTest : UITest {
	private const string Username = "test-student";
	private const string Password = "<PASSWORD>";

	[UnityTest]
	public IEnumerator Login() {
		yield return LoadScene("StudentLogin");

		InputField[] fields = Object.FindObjectsOfType<InputField>();
		// The order of the found fields is not fixed, so the field whose content type is Password
		// gets the password and the other field gets the username; if neither field is a password
		// field, nothing is filled in.
		if (fields[0].contentType == InputField.ContentType.Password) {
			fields[0].text = Password;
			fields[1].text = Username;
		} else if (fields[1].contentType == InputField.ContentType.Password) {
			fields[1].text = Password;
			fields[0].text = Username;
		}

		yield return Press("LoginButton");


		yield return WaitFor(new ObjectAppeared("DashboardHud/DashboardContainer/CenterPanel/MissionPanel"));

		yield return Press("NavigationAgentButton");
		yield return WaitFor(new ObjectAppeared("DashboardHud/DashboardContainer/CenterPanel/AgentPanel"));
	}
}
