/*
 * Parses a color string such as "RGBA(0.667, 0.481, 0.341, 1.000)" into a Color by taking the text
 * after the first '(' up to ')' and reading four comma-separated floats.
 */
using UnityEngine;
using System;

public static class StringExtensions {

	// what I want ==>  (RGBA(0.667, 0.481, 0.341, 1.000))
	public static Color StringToColor (this string _strColor) {
		string[] tempColorStrings = _strColor.Split(new char[1] { '(' });
		tempColorStrings = tempColorStrings[1].Split(new char[1] { ')' });
		string[] colorStrings = tempColorStrings[0].Split(new char[1] { ',' });

		Color retColor;
		retColor.r = float.Parse(colorStrings[0]);
		retColor.g = float.Parse(colorStrings[1]);
		retColor.b = float.Parse(colorStrings[2]);
		retColor.a = float.Parse(colorStrings[3]);

		return retColor;
	}
}
