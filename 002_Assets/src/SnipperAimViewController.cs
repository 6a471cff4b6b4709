using Assets.Code.Models;
using Assets.Code.Gun;
using Assets.Code.Utils;
using Code.Settings;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

/// <summary>
/// Scope mode while touching, for sniper guns or the HasOpticalSight skill. It slows time, zooms,
/// aims the camera from the gun and fires on release. Otherwise touches pass straight to
/// GameViewWrapper.
/// </summary>
public class SnipperAimViewController : MonoBehaviour
{
  
    /// <summary>
    /// The hole and the aim rays use the touch point moved up 150 screen pixels.
    /// </summary>
    private static Vector3 BaseAimOffsetY = new Vector3(0, 150);



    public GameObject SnipperPanel;
    public Transform Hole;
    public Transform HoleBg;
    private Vector3 _bgPos = Vector3.zero;


    public ETCTouchPad TouchPad;

    public float SlowDownScale = 0.5f;
    public float SlowDownTime = 3f;


    private Vector3 _originCameraPos = Vector3.zero;
    private Quaternion _originCameraRotate = Quaternion.identity;


    private float _screenFactor = 1f;

    private Vector3 _aimOffsetY = BaseAimOffsetY;

    public bool IsSnipper = true;
    private Vector3 _targetAimOffset;
    private float _orignalNearPlane;
    private Vector3 _aimPos;

    // Use this for initialization
    void Start()
    {
        Hole.localPosition = Vector3.zero;
        _bgPos = HoleBg.position;
        SnipperPanel.SetActive(false);
        // Defaults only; OnTouchStart overwrites both with the live camera pose before moving it.
        _originCameraPos = new Vector3(0, 1.5f, GameSettings.CameraZPos);
        _originCameraRotate = Quaternion.Euler(-6f, 0, 0);
        _orignalNearPlane = Camera.main.nearClipPlane;
    }

    void OnDestroy()
    {
        // Restores field of view, pose and near plane if destroyed while scoped.
        ResetSnipperCamera(true);
    }

    private bool HasOpticalSight()
    {
        var gameModel = GameController.Instance.ViewWrapper.MyGameModel;
        // Any positive value of the skill attribute counts as having the sight.
        return IsSnipper || (int) gameModel.PlayerModel.PlayerSkillManager.SkillAttribute[
                   PlayerAttribute.HasOpticalSight] > 0;
    }

    public void OnTouchStart()
    {
        if (GameController.Instance.State == GameState.Running && HasOpticalSight())
        {
            _aimOffsetY = BaseAimOffsetY;
            Debug.Log("Snipper start");
            GameController.Instance.ChangeTimeScale(SlowDownScale, SlowDownTime, TimeScaleType.Player);
            SnipperPanel.SetActive(true);
            var mousePos = Input.mousePosition;

            var currentGun = GameController.Instance.ViewWrapper.CurrentGun;
            RaycastHit? hit = null;
            ProCamera2DShake.Instance.StopShaking();
            // Saved before the camera moves so ResetSnipperCamera can restore it.
            _originCameraPos = ProCamera2D.Instance.transform.localPosition;
            _originCameraRotate = Camera.main.transform.localRotation;

            var r = Camera.main.ScreenPointToRay(mousePos);
            // Prefers an item within 15 of the touch ray. Otherwise uses the gun's AdvancedAim up
            // to 500 and snaps to the hit object's position.
            var bestAim = ItemGenerator.Instance.GetBestAim(r, 15f);
            if (bestAim != null)
            {
                _aimPos = MyUtils.GetWorldPositionOnPlane(Camera.main, mousePos, bestAim.transform.position.z);
                Logger.LogFormat("get item in angle range");
            }

            else
            {
                _aimPos = currentGun.AdvancedAim(mousePos, out hit, 500);
                if (hit != null)
                {
                    _aimPos = hit.Value.transform.position;
                }

                Logger.LogFormat("try aim by advance aim, aimed object?={0}", hit != null);
            }

            // Halved field of view, e.g. 60 becomes 30.
            Camera.main.fieldOfView = GameSettings.CameraFieldOfView/2f;

            Debug.DrawLine(Camera.main.transform.position, _aimPos, Color.yellow);
            Debug.Log("Snipper Aim P " + _aimPos);

			var gunPositon = GameController.Instance.ViewWrapper.GunPosition.transform.position;
            ProCamera2D.Instance.transform.localPosition= gunPositon;
			ProCamera2D.Instance.MoveCameraInstantlyToPosition(gunPositon);
            // Raised while scoped; ResetSnipperCamera restores the saved value.
            Camera.main.nearClipPlane = 2f;
            Camera.main.transform.LookAt(_aimPos);
            var r2 = Camera.main.ScreenPointToRay(mousePos + _aimOffsetY);
            Debug.DrawRay(r2.origin, r2.direction * 150, Color.green);
            Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * 100, Color.red);


            // Point mirrored through the screen centre, e.g. 1920x1080 with aim point (400,300)
            // gives (1520,780). The camera then looks from the gun along that ray.
            var r3 = Camera.main.ScreenPointToRay(new Vector3(Screen.width,Screen.height)-(mousePos + _aimOffsetY));
            Debug.DrawRay(r3.origin, r3.direction * 200, Color.black);
            Camera.main.transform.LookAt(gunPositon + r3.direction);
            Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * 100, Color.blue);
            r2 = Camera.main.ScreenPointToRay(mousePos + _aimOffsetY);
            Debug.DrawRay(r2.origin, r2.direction * 150, Color.green);
            ProCamera2DShake.Instance.ResetOriginRotation();
            mousePos = (mousePos + _aimOffsetY)*_screenFactor;
            Hole.position = mousePos;
            HoleBg.position = _bgPos;

            // Auto-shoot guns start firing 0.1 s after scoping; OnTouchEnd cancels this if
            // released earlier.
            if ((int) GameController.Instance.ViewWrapper.CurrentGun.CurrentAttribute()[GunAttribute.AutoShoot] == 1)
            {
                Invoke("AutoShooting", 0.1f);
            }
        }
        else
        {
            GameController.Instance.ViewWrapper.OnTouchStart();
        }
    }

    private void AutoShooting()
    {
        GameController.Instance.ViewWrapper.OnTouchStart(_aimOffsetY);
    }

    public void OnTouchEnd()
    {
        if (GameController.Instance.State == GameState.Running && HasOpticalSight())
        {
            Debug.Log("Snipper stop");
            CancelInvoke("AutoShooting");
            GameController.Instance.CancelSlowTime(TimeScaleType.Player);
            // Release fires once, with touch-start then touch-end, and the camera is reset before
            // the shot's shake. Reset runs again below regardless.
            GameController.Instance.ViewWrapper.OnTouchStart(_aimOffsetY, () => { ResetSnipperCamera (true); });
            SnipperPanel.SetActive(false);
            Hole.localPosition = Vector3.zero;
            HoleBg.position = _bgPos;
            
            ResetSnipperCamera(true);
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(_originCameraPos);

            GameController.Instance.ViewWrapper.OnTouchEnd();
        }
        else
        {
            GameController.Instance.ViewWrapper.OnTouchEnd();
        }
    }

    public void CloseSniperSight()
    {
        SnipperPanel.SetActive(false);
        ResetSnipperCamera(true);
    }

    public float MaxFloatingSpeed = 3f;
    public float FloatingRadius = 10f;
    public float SmoothTimeMultiple = 1f;
    public float ChangeDirecionInteval = 1f;

    private Vector3 _currentVelocity = Vector3.zero;
    private float _changeDirectionCd = 0;

    public void OnMove(Vector2 delta)
    {
        // Follows Input.mousePosition, not delta; the background stays fixed.
        Hole.position = Input.mousePosition + _aimOffsetY;
        HoleBg.position = _bgPos;

        GameController.Instance.ViewWrapper.OnTouchMove(delta);
    }


    public void ResetSnipperCamera(bool stopShake=true)
    {
        Camera.main.fieldOfView = GameSettings.CameraFieldOfView;
        if (stopShake)
        {
            ProCamera2DShake.Instance.StopShaking();
        }
        
        ProCamera2D.Instance.transform.localPosition = _originCameraPos;
        Camera.main.transform.localRotation = _originCameraRotate;
        ProCamera2DShake.Instance.ResetOriginRotation();
        var gun = GameController.Instance.ViewWrapper.CurrentGun;
        // After the pose is restored, the last shot's shake is replayed toward _aimPos.
        if (gun.IsLastFireShake)
        {
            gun.ShakeCamera(_aimPos);
        }

        Camera.main.nearClipPlane = _orignalNearPlane;
    }
}
