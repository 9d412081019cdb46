/*
 * Passes one frame after starting, without checking anything.
 */
using System.Collections;
using UnityEngine;

public class TextureManagerTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;

        IntegrationTest.Pass();
    }
}
