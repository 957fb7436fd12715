/*
 * Extracts the first number in a version string as a float, keeping digits and at most one dot.
 */
using UnityEngine;

public static partial class OSVersion  {

	// For determining the OS versions. Used in for example video showing cross-platform
	public static float GetIOSVersion (string iOSVerName){
		
		float version = -1.0f;
		int integralPart = -1;
		
		
		
		string numStr = string.Empty;
		// For example, Version 10.3.1 builds 1, 10, 10. and 10.3, then stops at the second dot. A
		// dot before any digit is skipped, and a string without digits returns -1.
		for (int i = 0; i < iOSVerName.Length; i++){
			if(isNumber(iOSVerName[i]) || (version >= 0 && iOSVerName[i] == '.' && !numStr.Contains("."))){
				
				numStr += iOSVerName[i];
				
				version = (float) System.Convert.ToDouble(numStr, System.Globalization.CultureInfo.InvariantCulture);
				
			} else if(version >= 0) {
				return version;
			}
			
		}
		
		
		return version;
	}

	private static bool isNumber (char c){
		return char.IsDigit(c);
	}
}
