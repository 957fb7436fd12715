using UnityEngine;

// Clips a block (a splat or fingerprint texture, width x height pixels) laid on the canvas at canvasTextureRect
// to the canvas: canvasTextureRect becomes the part of the block that lies on the canvas, forLoopRect the same
// part in the block texture's own pixels, so both GetPixels arrays line up index by index.
public static class PaintOnEdges
{
	public static void ModifyBlocks(ref Rect canvasTextureRect, ref Rect forLoopRect, int canvasWidth, int canvasHeight, int width, int height)
	{
		int x = Mathf.FloorToInt(canvasTextureRect.x);
		int y = Mathf.FloorToInt(canvasTextureRect.y);
		// left and bottom count the block pixels past the canvas's lower edges. right and top
		// count those past its upper edges, capped so the width never goes below 0. A 64-wide
		// block at x = -10 keeps 54 columns, starting at block x 10 and placed at canvas x 0.
		int left = Mathf.Clamp(-x, 0, width);
		int bottom = Mathf.Clamp(-y, 0, height);
		int right = Mathf.Clamp(x + width - canvasWidth, 0, width - left);
		int top = Mathf.Clamp(y + height - canvasHeight, 0, height - bottom);
		
		forLoopRect = new Rect(left, bottom, width - left - right, height - bottom - top);
		canvasTextureRect = new Rect(x + left, y + bottom, forLoopRect.width, forLoopRect.height);
	}
}
