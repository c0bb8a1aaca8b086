/*
 * Makes a mine that explodes on contact with a Shark-tagged object and can also be set off by an
 * Explosion message aimed at it. Either way it spawns a pooled explosion effect and deactivates
 * itself, and an EndGame message reactivates it. Message handlers are registered in Start and
 * removed in OnDestroy, so a deactivated mine still receives EndGame.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
  
  [SerializeField]
  private EntityData m_data;
  /// <summary>
  /// Set to the mine's own GameObject in Start; typed as object, so the comparison in OnExplosion
  /// is plain reference equality.
  /// </summary>
  private object m_mineContext;
  
  void Awake()
  {

  }
  void Start()
  {
    m_mineContext = gameObject;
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
      GameObject explosion = ObjectPool.Instantiate( m_data.mineData.explosionPrefab );
      explosion.transform.position = transform.position;
      
      // The broadcast carries a null context, so it does not match the context of any mine that
      // has run Start.
      var payload = new Message.Payload.Explosion( transform.position, m_data.mineData.damageRadius, null, m_data.mineData.damageToApply, null );
      MessageSystem.Send( Message.ID.Explosion, payload );
      
      
      gameObject.SetActive( false );
    }
  }

  private void OnExplosion( Message.ID message, Message.Payload payload )
  {
    var explosionPayload = payload as Message.Payload.Explosion;
    if ( explosionPayload == null ) return;
    
    if ( explosionPayload.Context == m_mineContext )
    {
      GameObject explosion = ObjectPool.Instantiate( m_data.mineData.explosionPrefab );
      explosion.transform.position = explosionPayload.Location;

      if ( explosionPayload.Logic != null ) explosionPayload.Logic.Remove();
      
      gameObject.SetActive( false );
    }
    
  }
  private void OnEndGame( Message.ID message, Message.Payload payload )
  {
    if ( !gameObject.activeSelf ) gameObject.SetActive( true );
  }

}
