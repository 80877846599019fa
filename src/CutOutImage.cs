/*
 * Keeps a 32 by 32 mask, sampled from mainTex, on the renderer's material as _MaskTex, and erases
 * it in the stamp's shape at world points. Start sets the full pixel count before Initialize
 * subtracts the transparent samples, so remaining counts mask pixels with alpha above zero.
 * CutOutAt clears such pixels and returns how many it cleared.
 */
using UnityEngine;

public class CutOutImage : MonoBehaviour
{
    int maskSize = 32;

    Texture2D maskTex;
    public Texture2D stampTex;
    [SerializeField]
    private Texture2D mainTex;

    [SerializeField]
    private Sprite currentSprite;

    Vector3 screenPosition;
    Vector2 stampDimensions;

    int remaining;
    Color zeroColor;

    int total;

    public Shader shader;


    private bool initialized = false;

    void Start()
    {
        zeroColor = Color.black;
        zeroColor.a = 0;

        remaining = maskSize * maskSize;

        Initialize();
    }

    private float xRatio;
    private float yRatio;

    void Initialize()
    {
        maskTex = new Texture2D(maskSize, maskSize, TextureFormat.ARGB32, false);

        // The ratio keeps its fraction: a 100-wide texture over 32 gives 3.125, so columns 0..96
        // are sampled.
        xRatio = (float)mainTex.width / maskTex.width;
        yRatio = (float)mainTex.height / maskTex.height;
        Color col;
        for (int v = 0; v < maskTex.height; v++)
        {
            for (int u = 0; u < maskTex.width; u++)
            {
                // GetPixel needs mainTex to be readable, and each mask pixel copies the source
                // pixel at the truncated scaled position.
                col = mainTex.GetPixel((int)(u * xRatio), (int)(v * yRatio));

                if (col.a == 0)
                { 
                    remaining--;
                }

                maskTex.SetPixel(u, v, col);
            }
        }

        maskTex.wrapMode = TextureWrapMode.Clamp;
        maskTex.Apply();

        stampDimensions = new Vector2(stampTex.width, stampTex.height);

        total = remaining;

        // This changes the shared material, so every renderer using it shows this mask.
        GetComponent<Renderer>().sharedMaterial.SetTexture("_MaskTex", maskTex);

        initialized = true;
    }

	public int CutOutAt( Vector3 worldPos )
	{
		var bounds = currentSprite.bounds;
		// Adding the extents and subtracting the object's position puts the sprite's lower-left
		// corner at zero when the sprite is centered on the transform, so point runs 0..1 across
		// the sprite.
		worldPos += bounds.extents;
		var diff = worldPos - transform.position;

		var point = Vector3.Scale(diff , new Vector3(1f / bounds.size.x , 1f / bounds.size.y , 0f) );
		Vector3 stampPosition;
		stampPosition = new Vector3(
			point.x * maskTex.width ,
			point.y * maskTex.height , 
			0);

		// This centers the stamp: an 8 by 8 stamp at point (0.5, 0.5) maps to 16, 16, which gives
		// a corner of (12, 12) covering mask pixels 12 to 19.
		stampPosition.x = stampPosition.x - stampTex.width / 2f;
		stampPosition.y = stampPosition.y - stampTex.height / 2f;

		int width = Mathf.Min((int)stampDimensions.x, maskTex.width - (int)stampPosition.x);
		int height = Mathf.Min((int)stampDimensions.y, maskTex.height - (int)stampPosition.y);

		width = Mathf.Max(width, 0);
		height = Mathf.Max(height, 0);

		int maskWidth = maskTex.width;
		int maskHeight = maskTex.height;

		// This skips stamp columns left of the mask. A corner at x = -2 gives minX 2, so stamp
		// columns 2 to 7 land on mask columns 0 to 5.
		int minX = -(int)stampPosition.x;
		int minY = -(int)stampPosition.y;

		if (minX < 0) minX = 0;
		if (minY < 0) minY = 0;

		minX = Mathf.Min((int)stampDimensions.x, minX);
		minY = Mathf.Min((int)stampDimensions.y, minY);

		bool stampHasAlpha, maskHasAlpha;
		int stampX = (int)stampPosition.x,
			stampY = (int)stampPosition.y;

		Color col;
		var remainingBefore = remaining;

		for (int v = minY; v < height; v++)
		{
			for (int u=minX ; u < width ; u++)
			{
				col = stampTex.GetPixel(u, v);
				stampHasAlpha = col.a > 0;
				maskHasAlpha = maskTex.GetPixel(stampX + u, stampY + v).a > 0;
		
				// Only opaque mask pixels are cleared and counted, so a pixel is never subtracted
				// twice.
				if (stampHasAlpha)
				{
					if (maskHasAlpha)
					{
						maskTex.SetPixel(stampX + u, stampY + v, zeroColor);
						remaining--;
					}
				}
			}
		}

		maskTex.Apply();

		if (remaining <= 0)
		{
			Debug.Log("Done");
		}
		var eraseAmount =  remainingBefore - remaining;

		return eraseAmount;
	}

	public float GetRemainingPercentage()
	{
		// This is 1 before any erasing and falls toward 0 as opaque pixels are cleared.
		return remaining / (float)total;
	}


    void OnDestroy()
    {
        // Clears the mask from the shared material when this object goes, then frees the mask.
        GetComponent<Renderer>().sharedMaterial.SetTexture("_MaskTex", null);
        Destroy(maskTex);
    }
}
