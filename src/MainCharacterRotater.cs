/*
 * Lets the player spin the displayed character by dragging the mouse sideways, and eases it back
 * to the identity rotation when no drag is going on.
 */
using UnityEngine;
using AdapterRPGtoTPC;
using TPC_Controller;

public class MainCharacterRotater : MonoBehaviour
{
    public float RotationSpeed=0.2f;
    public float AutoRotationSpeed = 3f;

    Transform _character;

    bool _mouseDown;
    float _lastMouseX;
    // Update is called once per frame
    void Update()
    {
        // The transform is looked up lazily, and the frame that finds it only caches it.
        if (_character == null)
        {
            _character = TPCStaticActionListner.TPCHuman.ObjTransform;
            return;
        }
        if (_mouseDown)
        {
            var move = Input.mousePosition.x - _lastMouseX;
            // At a RotationSpeed of 0.2, a 50-pixel drag turns the character 10 degrees about the
            // Y axis.
            _character.Rotate(Vector3.up, -move * RotationSpeed);
            _lastMouseX = Input.mousePosition.x;
            if (Input.GetMouseButtonUp(0)) _mouseDown = false;
        }
        else
        {
            if (AutoRotationSpeed>0)
            _character.rotation = Quaternion.Slerp(_character.rotation, Quaternion.identity,
                Time.deltaTime*AutoRotationSpeed);
            // A drag starts only when the press is not over a UI element.
            if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                _mouseDown = true;
                _lastMouseX = Input.mousePosition.x;
            }
        }
    }
}
