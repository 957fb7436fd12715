using UnityEngine;
using System.Collections.Generic;

// The splat of PaintingCanvas.makeNewSplatSimpleAndOptimized: the splat's pixels are grouped once by their alpha
// (how long they stay wet), so each drying step only goes through the group that can take paint at that wetness.
public static class OptimizePainting
{
	// filler3: alpha above 0.75, filler2: above 0.5, filler1: above 0.25, filler0: the rest that holds any paint.
	public static void GetIndexGroups(ref int[] filler0Indices, ref int[] filler1Indices, ref int[] filler2Indices, ref int[] filler3Indices, Color[] splatTexColors)
	{
		List<int> filler0 = new List<int>(), filler1 = new List<int>(), filler2 = new List<int>(), filler3 = new List<int>();
		for (int index = 0 ; index < splatTexColors.Length ; index++)
		{
			float a = splatTexColors[index].a;
			// A boundary value falls into the lower group, so 0.75 goes to filler2. Pixels with
			// alpha 0 join no group and are never painted.
			if (a > 0.75f) filler3.Add(index);
			else if (a > 0.5f) filler2.Add(index);
			else if (a > 0.25f) filler1.Add(index);
			else if (a > 0f) filler0.Add(index);
		}
		filler0Indices = filler0.ToArray();
		filler1Indices = filler1.ToArray();
		filler2Indices = filler2.ToArray();
		filler3Indices = filler3.ToArray();
	}
	
	// Paints the group's pixels whose splat alpha is above the wetness; setWet marks them wet on the wetmap.
	public static void FillPixelsWithColorAndWet(int[] indices, Color[] splatTexColors, ref Color[] canvasTexColors, ref Color[] wetmapTexColors, float wetness, Color paintCol, bool setWet)
	{
		for (int i = 0 ; i < indices.Length ; i++)
		{
			int index = indices[i];
			// A pixel takes paint once its splat alpha is above the wetness, so as the wetness
			// falls the splat grows from its densest pixels outward.
			if (splatTexColors[index].a <= wetness) continue;
			
			canvasTexColors[index] = paintCol;
			if (setWet)
				wetmapTexColors[index].a = 1f;
		}
	}
}
