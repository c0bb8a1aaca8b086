using UnityEngine;

public class Mine : MonoBehaviour
{
  
  [SerializeField]
  private EntityData m_data;
  private object m_mineContext;
  
  void Awake()
  {

  }
  void Start()
  {
    m_mineContext = gameObject;
    // The EndGame subscription restores a mine that was deactivated by a hit, ready for the next
    // round.
    MessageSystem.Receive<Message.Action>( Message.ID.EndGame, OnEndGame );
    MessageSystem.Receive<Message.Action>( Message.ID.Explosion, OnExplosion );
  }
  
  private void OnDestroy()
  {
    MessageSystem.StopReceiving<Message.Action>( Message.ID.EndGame, OnEndGame );
    MessageSystem.StopReceiving<Message.Action>( Message.ID.Explosion, OnExplosion );
  }

  protected void OnCollisionEnter( Collision coll )
  {
    if ( coll.gameObject.tag == "Shark" )
    {
      GameObject prefab = ObjectPool.Instantiate( m_data.mineData.explosionPrefab );
      prefab.transform.position = transform.position;
      
      var payload = new Message.Payload.Explosion( transform.position, m_data.mineData.damageRadius, null, m_data.mineData.damageToApply, null );
      MessageSystem.Send( Message.ID.Explosion, payload );
      
      
      // The mine is only deactivated, not destroyed, so OnEndGame can reactivate it.
      gameObject.SetActive( false );
    }
  }

  private void OnExplosion( Message.ID message, Message.Payload payload )
  {
    var explosionePayload = payload as Message.Payload.Explosion;
    if ( explosionePayload == null ) return;
    
    // Reacts only to explosions whose context is this mine's own GameObject.
    if ( explosionePayload.Context == m_mineContext )
    {
      GameObject prefab = ObjectPool.Instantiate( m_data.mineData.explosionPrefab );
      prefab.transform.position = explosionePayload.Location;

      if ( explosionePayload.Logic != null ) explosionePayload.Logic.Remove();
      
      gameObject.SetActive( false );
    }
    
  }
  private void OnEndGame( Message.ID message, Message.Payload payload )
  {
    if ( !gameObject.activeSelf ) gameObject.SetActive( true );
  }

}
