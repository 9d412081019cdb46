/*
 * Integration test for CookieCutter.Cut that loads a non-square test image and then a square one
 * through TestData coroutines and cuts each. Every callback must return a new texture plus
 * serialized bytes. The bytes from the square run are rebuilt through RawTexture and must give a
 * texture of the same width and height. Each stage waits on a shared done flag that its innermost
 * callback sets.
 */
using System.Collections;
using Dice.Client;
using UnityEngine;

public class CookieCutterTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return null;

		bool done = false;
		StartCoroutine(TestData.GetTestDataTexture("PreciousNotSquare.jpg", textureNotSquare =>
		{
			IntegrationTest.Assert(textureNotSquare != null, "Failed to load PreciousNotSquare test data");

			StartCoroutine(CookieCutter.Cut(textureNotSquare, (cutTexture, bytes) =>
			{
				IntegrationTest.Assert(cutTexture != textureNotSquare && cutTexture != null, "Cookie Cutter should have successfully cut non square texture");
				IntegrationTest.Assert(bytes != null, "Cookie Cutter should have successfully serialized bytes for square texture");

				done = true;
			}));
		}));

		yield return new WaitWhile(() => !done);

		Texture2D resultTexture = null;
		byte[] resultBuffer = null;

		// done is reset here so that the second WaitWhile waits for the square run, rather than
		// passing at once on the value the first run left.
		done = false;
		StartCoroutine(TestData.GetTestDataTexture("PreciousSquare.jpg", textureSquare =>
		{
			IntegrationTest.Assert(textureSquare != null, "Failed to load PreciousNotSquare test data");

			StartCoroutine(CookieCutter.Cut(textureSquare, (cutTexture, bytes) =>
			{
				IntegrationTest.Assert(cutTexture != textureSquare && cutTexture != null, "Cookie Cutter should have successfully cut square texture");
				IntegrationTest.Assert(bytes != null, "Cookie Cutter should have successfully serialized bytes for square texture");

				resultTexture = cutTexture;
				resultBuffer = bytes;

				done = true;
			}));
		}));

		yield return new WaitWhile(() => !done);

		// resultBuffer holds the bytes that Cut produced for the square image, so rebuilding them
		// must give the cut texture's dimensions.
		var restored = RawTexture.Create(resultBuffer);
		var restoredTexture = restored.ToTexture();
		IntegrationTest.Assert(restoredTexture != null, "Failed to restore texture");
		IntegrationTest.Assert(restoredTexture.width == resultTexture.width && restoredTexture.height == resultTexture.height, "Failed to restore texture of same size as original");

		IntegrationTest.Pass();
	}
}
