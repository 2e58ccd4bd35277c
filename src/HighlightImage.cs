/*
 * Makes an Image glow by tweening a color from clear to a target color and back with LeanTween.
 * The color goes to the Outline's effect color unless WithOutOutline is set, and to the Image
 * itself when WithSource is set. The target is the Outline's starting color, or the Image color
 * when there is no Outline, unless InitHitghlighting supplies one. The tween ignores time scale,
 * so it keeps running during a pause, and it is cancelled on disable and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Добавляет эффект свечения для Image c компонентом Outline
/// </summary>
[RequireComponent(typeof(Image))]
public class HighlightImage : MonoBehaviour
{
    private Outline _outline;

    private Image _image;
    LTDescr _colorTween;

    public bool StartOnEnable = false;
    public bool WithSource = false;
    public bool WithOutOutline = false;
    Color _startOutlineColor;
    public bool Loop = false;

    float frequency = 0.5f;


	void Awake ()
	{
		_outline	= GetComponent<Outline>();
		_image		= GetComponent<Image>();

		if (_outline)
		{
			_startOutlineColor = _outline.effectColor;
		}
		else
		{
			_startOutlineColor = _image.color;
		}
	}

    public void InitHitghlighting(bool loop, bool withSource, bool withoutOutline, float frequency, Color color) {
        this.Loop = loop;
        this.WithOutOutline = withoutOutline;
        this.WithSource = withSource;
        this.frequency = frequency;
        this._startOutlineColor = color;
        StartHighlight();
    }

    void OnEnable(){
        if (StartOnEnable) StartHighlight();
    }

    void OnDisable(){
        StopHighlight();
    }

    public void StartHighlight()
    {
        if (!WithOutOutline && _outline)
        {
            _outline.enabled = true;
        }
        // A running tween is cancelled and a new one started, so repeated calls restart the glow
        // rather than stack tweens.
        if (_colorTween != null)
        {
            StopHighlight();
            StartHighlight();
            return;
        }
        // Loop ping-pongs forever; otherwise setLoopPingPong(1) runs a single fade in and out.
        if (Loop)
            _colorTween = LeanTween.value(gameObject, CallOnUpdate, Color.clear, _startOutlineColor, frequency).setLoopPingPong().setIgnoreTimeScale(true);
        else
            _colorTween = LeanTween.value(gameObject, CallOnUpdate, Color.clear, _startOutlineColor, frequency).setLoopPingPong(1).setIgnoreTimeScale(true);
    }

    public void StopHighlight()
    {
        if (_colorTween != null)
        {
            LeanTween.cancel(_colorTween.uniqueId);
            if (_outline)
            {
                _outline.enabled = false;
            }
            _colorTween = null;
        }
    }

    private void CallOnUpdate(Color color){
        if (!WithOutOutline && _outline){
            _outline.effectColor = color;
        }
        if (WithSource){
            _image.color = color;
        }

    }

    void OnDestroy() {
        StopHighlight();
    }
}
