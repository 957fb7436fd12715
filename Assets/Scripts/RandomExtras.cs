using UnityEngine;

public static class RandomExtras  {

	//Take one integer from within a specified intervall and give back an array of random integer values, whereas none of them is bigger than maxExclusive or smaller than the start value
	public static int[] PickNumbers(int min, int maxExclusive, int howMany){
		
		// A request for fewer than one number is raised to one.
		if(howMany < 1) howMany = 1;
		int[] intArray = new int[howMany];
		
		// A range with fewer than howMany values cannot supply distinct numbers. In that case the
		// array is returned still holding default zeros.
		if((maxExclusive <= min) || (howMany > maxExclusive-min)){
			Debug.LogError("pickNumbers() function got wrong arguments!!!");
			return intArray;
		}
		
		
		for (int i = 0; i < intArray.Length; i++) {
			 intArray[i] = min-1; // Each element is min - 1 to avoid the start value being the same as the element, thus not getting 'checked'
		}
		
		int pickedVal;
		
		// Explanation: Start value is 'zero', i.e. (min - 1). 

		// I. Pick a random number between the upper and lower limits. 
		// II. Then start looking through the array to see if the random number is the same as any element in the array
		// III. If not, then this number is a "strong candidate" for being added the intArray as its new event. Then move on to the following elements in the array
		// IV. If the number IS found in the array, then call a new random number generator and start over again

		for (int i = 0; i < howMany; i++) {

			// The slot starts at min-1, which is always found in the array, so at least one random
			// pick is made. Example: min 0, max 3, howMany 3 gives a permutation of 0, 1, 2.
			// Retries grow as the range fills.
			pickedVal = intArray[i];

			// Check to see whether the int has already been chosen:

			while(ObjectFinding.IndexOf(pickedVal, intArray) != -1){ // Means the number has already been chosen
				pickedVal = Random.Range(min, maxExclusive);
			}
			
			intArray[i] = pickedVal; // Now pickedVal cannot be the same as any pre-existing element

		}

		return intArray;
	}

}
