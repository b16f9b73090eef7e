/*
 * Space flips the card in two 0.25 s halves: the back turns edge-on (90° about Y), then its
 * OnComplete turns the front from edge-on to flat.
 */
using DG.Tweening;
using UnityEngine;

public class CardFlipTest : MonoBehaviour
{
    public RectTransform forward;
    public RectTransform back;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            back.DOLocalRotate(new Vector3(0, 90, 0), 0.25f).OnComplete(() =>
            {
                forward.DOLocalRotate(new Vector3(0, 0, 0), 0.25f);
            });
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            // Completing both tweens first keeps an unfinished flip from rotating the faces again
            // after the reset below.
            back.DOComplete();
            forward.DOComplete();
            back.localRotation =  Quaternion.identity;
            forward.localRotation = Quaternion.Euler(0, 90, 0);
        }


    }
}
