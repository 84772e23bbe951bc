/*
 * Unit base that caches its Transform, Rigidbody and child Animator on Awake, restores health from
 * a saved copy each time it is enabled, and sets and reads its position in screen coordinates
 * through the main camera.
 */
using UnityEngine;

public class N5Unit<T> : LsState<T>
{
  protected int health;

  protected Transform transformCache;
  protected Rigidbody rigidBodyCache;
  protected Animator animatorCache;

  protected int healthBackup;

  public N5Unit()
  {
  }

  protected void Awake()
  {
    transformCache = gameObject.transform;
    rigidBodyCache = gameObject.GetComponent<Rigidbody>();
    animatorCache = gameObject.GetComponentInChildren<Animator>();

    // The health value present at Awake becomes the default restored on enable.
    healthBackup = health;
  }

  protected void OnEnable()
  {
    StopAllCoroutines();
    health = healthBackup;
  }

  //set world position from screen position
  public void SetPosition(Vector2 inPosition){
    Vector3 actualPos = LsUtil.GetWorldFromScreen(inPosition, Camera.main);
    // Keeps the current depth so only x and y follow the screen point.
    actualPos.z = transformCache.position.z;
    transformCache.position = actualPos;
  }

  //set world position from screen position
  public void SetPosition(float screenX, float screenY){
    SetPosition(new Vector2(screenX, screenY));
  }

  //get screen position
  public Vector2 GetPosition(){
    return LsUtil.GetScreenFromWorld(transformCache.position, Camera.main);
  }

  //get screen position only x
  public float GetPositionX(){
    return GetPosition().x;
  }

  //get screen position only y
  public float GetPositionY(){
    return GetPosition().y;
  }

  public void InitHealth(int inValue){
    // Sets both, so later enables restore this value.
    healthBackup = health = inValue;
  }

}
