/*
 * Base for effects driven by a sprite: the sprite-facing update calls return false when disabled
 * and true while unstarted, paused or without a master. Only otherwise do they run the subclass
 * hooks.
 */
using UnityEngine;

namespace TALDELOR {
	public abstract class CLHSSpriteComponentBase : CLHSEffectBase {
		
		protected CLHSSprite m_Master;
		
		public abstract bool _UpdateInSprite();
		
		public CLHSSpriteComponentBase( CLHSEffectTypeBase type, CLHSEffectManager effman ) : base( type, effman ) {
		}
		
		/// <summary>
		/// Removes this component from its master before clearing the reference.
		/// </summary>
		public override void Reset() {
			if( m_Master != null ) {
				m_Master.RemoveComponent( this );
			}
			m_Master = null;
		}

		public void SetMaster( CLHSSprite sprite ) {
			m_Master = sprite;
		}

		public void ResetMaster() {
			m_Master = null;
		}

		/// <summary>
		/// Runs the abstract hook only when enabled, started, unpaused and attached.
		/// </summary>
		public bool UpdateInSprite( ) {
			if( !m_Enabled ) {
				return false;
			}

			if( !m_Started || m_Paused ) {
				return true;
			}
			
			if( m_Master == null ) {
				return true;
			}

			return _UpdateInSprite();
		}

		public bool LateUpdateInSprite( ) {
			if( !m_Enabled ) {
				return false;
			}
			
			if( !m_Started || m_Paused ) {
				return true;
			}
			
			if( m_Master == null ) {
				return true;
			}

			return _LateUpdateInSprite();
		}

		/// <summary>
		/// The plain update does nothing.
		/// </summary>
		protected override bool _Update( ) {
			return true;
		}

		public virtual bool _LateUpdateInSprite() {
			return true;
		}
	}
}
