/*
 * Logs CocDouble results on Start so they can be checked by eye: values built from number pairs
 * and from strings, addition and subtraction, multiplication and division, comparisons,
 * ToPrettyString(2) output, 1000 successive doublings, and a timing of 1000 doublings with CocInt
 * against CocDouble. Nothing is asserted; each group is one Debug.Log call whose text lists one
 * result per line.
 */
using UnityEngine;
using ClashOfClickers;

public class TestCocDouble : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Covers the parameterless constructor and two-argument forms with positive, negative and
		// fractional first values and second values from -20 to 11. Mathf.PI is a float, so it
		// arrives with float precision, next to the double System.Math.PI.
		Debug.Log (
			"INICIALIZACIÓN\n" +
			new CocDouble().ToString() + "\n" +
			new CocDouble(1, -10).ToString() + "\n" +
			new CocDouble(1.234, 0).ToString() + "\n" +
			new CocDouble(0.001234, 5).ToString() + "\n" +
			new CocDouble(1234.567, 0).ToString() + "\n" +
            new CocDouble(1, 11).ToString() + "\n" +
			new CocDouble(1, 0).ToString() + "\n" +
			new CocDouble(1, -10).ToString() + "\n" +
			new CocDouble(1234.567, -1).ToString() + "\n" +
			new CocDouble(1234.567, -10).ToString() + "\n" +
			new CocDouble(1234.567, -20).ToString() + "\n" +
			new CocDouble(Mathf.PI, 0).ToString() + "\n" +
			new CocDouble(System.Math.PI, 0).ToString() + "\n" +
			new CocDouble(0.12345678901234567890123456789, 0).ToString() + "\n" +
			new CocDouble(-1, 11).ToString() + "\n" +
			new CocDouble(-1, 0).ToString() + "\n" +
			new CocDouble(-1, -10).ToString() + "\n" +
			new CocDouble(-1234.567, -1).ToString() + "\n" +
			new CocDouble(-1234.567, -10).ToString() + "\n" +
			new CocDouble(-1234.567, -20).ToString()
		);
		// The last two lines put an int on each side, so both operand orders of the mixed operator
		// are run; 5 + -5 checks a sum of zero.
		Debug.Log (
			"SUMA y RESTA\n" +
			(new CocDouble(10, 0) + new CocDouble(1, 0)).ToString() + "\n" +
			(new CocDouble(1, 0) + new CocDouble(1, 1)).ToString() + "\n" +
			(new CocDouble(5, 0) + new CocDouble(5, 0)).ToString() + "\n" +
			(new CocDouble(5, 0) + new CocDouble(-5, 0)).ToString() + "\n" +
			(new CocDouble(-5, 0) + new CocDouble(6, 0)).ToString() + "\n" +
			(new CocDouble(-5, 0) + new CocDouble(1, 0)).ToString() + "\n" +
			(new CocDouble(12, 0) + 1).ToString() + "\n" +
			(1 + new CocDouble(12, 0)).ToString()
		);
		// Each product is followed by the quotient of the same operands, including negative and
		// fractional ones.
		Debug.Log (
			"MULTIPLICACIÓN Y DIVISIÓN\n" +
			(new CocDouble(10, 0) * new CocDouble(1, 0)).ToString() + "\n" +
			(new CocDouble(1, 0) * new CocDouble(1, 1)).ToString() + "\n" +
			(new CocDouble(5, 0) * new CocDouble(5, 0)).ToString() + "\n" +
			(new CocDouble(-1.3, 0) * new CocDouble(-0.5, 0)).ToString() + "\n" +
			(new CocDouble(1.2, 0) * new CocDouble(2.1, 0)).ToString() + "\n" +
			(new CocDouble(-5, 1) * new CocDouble(1, 2)).ToString() + "\n" +
			(new CocDouble(10, 0) / new CocDouble(1, 0)).ToString() + "\n" +
			(new CocDouble(1, 0) / new CocDouble(1, 1)).ToString() + "\n" +
			(new CocDouble(5, 0) / new CocDouble(5, 0)).ToString() + "\n" +
			(new CocDouble(-1.3, 0) / new CocDouble(-0.5, 0)).ToString() + "\n" +
			(new CocDouble(1.2, 0) / new CocDouble(2.1, 0)).ToString() + "\n" +
			(new CocDouble(-5, 1) / new CocDouble(1, 2)).ToString()
		);
		// Casts from double go through CocDouble's conversion operator; each bool result is
		// concatenated, so it prints as True or False.
		Debug.Log (
			"COMPARACIÓN\n" +
			((CocDouble)1.0 > (CocDouble)0.0) + "\n" +
			((CocDouble)1.0 > (CocDouble)(-1.0)) + "\n" +
			((CocDouble)999999999.0 < (CocDouble)9.0) + "\n" +
			((CocDouble)1.0 >= (CocDouble)1.0) + "\n" +
			((CocDouble)12.0 == (CocDouble)12.0) + "\n" +
			((CocDouble)12.0 == (CocDouble)13.0) + "\n" +
			((CocDouble)12.0 != (CocDouble)12.0) + "\n" +
			((CocDouble)12.0 != (CocDouble)13.0) + "\n" +
			((CocDouble)1.0 < (CocDouble)(-99999.0)) + "\n" +
			((CocDouble)1.0 < (CocDouble)10.0)
		);
		// Magnitudes grow by one digit per line, from 0 up to 11 digits, positive and then
		// negative. 12345678900f is a float literal, so it is rounded to float precision before
		// CocDouble receives it.
		Debug.Log (
			"TO PRETTY STRING!\n" +
			new CocDouble(0, 0).ToPrettyString(2) + "\n" +
			new CocDouble(1, 0).ToPrettyString(2) + "\n" +
			new CocDouble(12, 0).ToPrettyString(2) + "\n" +
			new CocDouble(123, 0).ToPrettyString(2) + "\n" +
			new CocDouble(1234, 0).ToPrettyString(2) + "\n" +
			new CocDouble(12345, 0).ToPrettyString(2) + "\n" +
			new CocDouble(123456, 0).ToPrettyString(2) + "\n" +
			new CocDouble(1234567, 0).ToPrettyString(2) + "\n" +
			new CocDouble(12345678, 0).ToPrettyString(2) + "\n" +
			new CocDouble(123456789, 0).ToPrettyString(2) + "\n" +
			new CocDouble(1234567890, 0).ToPrettyString(2) + "\n" +
			new CocDouble(12345678900f, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-1, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-12, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-123, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-1234, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-12345, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-123456, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-1234567, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-12345678, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-123456789, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-1234567890, 0).ToPrettyString(2) + "\n" +
			new CocDouble(-12345678900f, 0).ToPrettyString(2) + "\n"
		);
		// Doubles a value 1000 times and appends each ToPrettyString(2) result, so the log shows
		// 2^1 through 2^1000.
		string hardcore_pretify = "HARDCORE TO PRETTY STRING!";
		CocDouble hardcore_pretify_num = new CocDouble(1, 0);
		for (int hardcore_pretify_i = 0; hardcore_pretify_i < 1000; hardcore_pretify_i ++){
			hardcore_pretify_num *= 2;
			hardcore_pretify += "\n" + hardcore_pretify_num.ToPrettyString(2);
		}
		Debug.Log (
			hardcore_pretify
		);
		// String input includes a comma-separated number, a negative number and digit strings up
		// to 60 characters long.
		Debug.Log (
			"CocDouble FROM STRINGS!!\n" +
			new CocDouble("1,1").ToPrettyString(2) + "\n" +
			new CocDouble("55").ToPrettyString(2) + "\n" +
			new CocDouble("-1").ToPrettyString(2) + "\n" +
			new CocDouble("1,1").ToPrettyString(2) + "\n" +
			new CocDouble("123456789012345678901234567890123456789012345678901234567890").ToPrettyString(2) + "\n" +
			new CocDouble("1234567890").ToPrettyString(2) + "\n" +
			new CocDouble("123456789012345678901234567890").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n" +
			new CocDouble("0").ToPrettyString(2) + "\n"
		);
		// Times 1000 doublings for each type using DateTime.Now differences, then logs both final
		// values so the results can be compared as well as the speeds.
		string report = "Versus Time! FIGHT!";

		System.DateTime startTime;
		CocInt cocIntValue = new CocInt((long)1);
		CocDouble cocDoubleValue = new CocDouble(1, 0);
		int iterations = 1000;

		startTime = System.DateTime.Now;
		for (int i = 0; i < iterations; i ++) {
			// CocInt is multiplied by the float 2f while CocDouble uses the int 2, so each loop
			// goes through a different operator overload.
			cocIntValue *= 2f;
		}
		report += "\n 2 elevado a " + iterations + " con CocInt:";
		report += "\n Tiempo: " + (System.DateTime.Now - startTime).TotalMilliseconds + " milisegundos.";

		startTime = System.DateTime.Now;
		for (int i = 0; i < iterations; i ++) {
			cocDoubleValue *= 2;
		}
		report += "\n 2 elevado a " + iterations + " con CocDouble:";
		report += "\n Tiempo: " + (System.DateTime.Now - startTime).TotalMilliseconds + " milisegundos.";

		report += "\n Resultado CocInt: \n";
		report += cocIntValue.ToString();
		report += "\n Resultado CocDouble: \n";
		report += cocDoubleValue.ToString();
		Debug.Log(report);

	}
}
