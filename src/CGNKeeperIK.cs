/*
 * Sets up per-frame IK for a keeper avatar on top of CLHSAvatarIK. ComputeIKData reads the stage
 * client's current keeper and ball, points both hands at dummy targets parked on the ball and the
 * head at the ball itself, and zeros the foot weights. ComputeIKWeight then turns each hand
 * target's distance and depth into a weight and may move the target, and the head look-at weight
 * comes from the ball's local z.
 */
using UnityEngine;
using TALDELOR;

[RequireComponent(typeof(Animator))]
public class CGNKeeperIK : CLHSAvatarIK
{
	// Public members
	public Transform m_HeadTarget;
	/// <summary>
	/// ComputeIKData moves these onto the ball each frame before ComputeIKWeight rewrites their
	/// positions, so those edits never carry over to the next frame.
	/// </summary>
	public Transform m_RightHandDummyTarget;
	public Transform m_LeftHandDummyTarget;
	// ~Public members

	private float ComputeIKWeight(Transform armtransform, Transform target, GameObject body, Vector3 armcenter, bool right)
	{	// return weight
		// No target means zero weight, and no target is moved.
		if(target == null)
		{
			return 0.0f;
		}
		
		// compute weight
		Vector3 targetPos = target.position;
		Vector3 v = targetPos - armtransform.position;
		float distance = v.magnitude;
		const float minDist = 2f;
		const float maxDist = 5f;
		float toolongWeight;
		// Distance falloff: full weight under 2 units, none beyond 5, linear between, e.g. 3.5
		// gives 1 - 1.5/3 = 0.5.
		if(distance < minDist)
		{
			toolongWeight = 1.0f;
		}
		else if(distance > maxDist)
		{
			toolongWeight = 0.0f;
		}
		else
		{
			toolongWeight = 1 - (distance - minDist) / (maxDist - minDist);
		}

		float widthWeight;
		// Only a target with world z below 0 gets width weight 1; for z of 0 or more both
		// remaining branches give 0, e.g. z = 0.6 gives max(0, -0.2) = 0.
		if(targetPos.z < 0.0f)
		{
			widthWeight = 1.0f;
		}
		else if(targetPos.z < 0.5f)
		{
			widthWeight = 0;
		}
		else
		{
			widthWeight = Mathf.Max(0.0f, 1.0f - targetPos.z * 2);
		}

		// too close fix
		if(targetPos.z > -0.15f)
		{
			targetPos.z = -0.15f;
		}

		float result;
		Matrix4x4 rootMat = Matrix4x4.TRS(Vector3.zero, body.transform.rotation, Vector3.one);
		Vector3 fdir = Vector3.zero;
		// fdir is this arm's outward side and zdir the body's forward, both turned by the body's
		// rotation.
		if(right)
			fdir.x = 1;
		else
			fdir.x = -1;
		fdir = rootMat.MultiplyVector(fdir);
		Vector3 zdir = rootMat.MultiplyVector(Vector3.forward);
		
		if(targetPos.z < -2.0f)
		{
			result = 1;
		}
		else
		{
			v = target.position - armcenter;
			v.Normalize();
			float dotz = Vector3.Dot(zdir, v);
			if(dotz < 0.0f)
			{
				dotz = 0.0f;
			}
			float dotf = Vector3.Dot(fdir, v);
			
			// When the target lies further toward the opposite side than it lies forward (dotf <
			// -dotz), it is replaced by a point one unit from the arm: fdir rotated by acos(-dotz)
			// about fdir x v, e.g. 90 degrees when dotz is 0.
			if(dotf < -dotz)
			{
				Vector3 c = Vector3.Cross(fdir, v);
				c.Normalize();
				Quaternion q = Quaternion.AngleAxis(((float)System.Math.Acos(-dotz)) * 180/Mathf.PI, c);
				Matrix4x4 convertMat = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
				Vector3 w = convertMat.MultiplyVector(fdir);

				if(right)
				{
					targetPos = w + m_RightArmTransform.position;
				}
				else
				{
					targetPos = w + m_LeftArmTransform.position;
				}
			}
			result = 1;
		}

		target.position = targetPos;
		
		// result is 1 on every path, so the weight is the product of the distance and width
		// factors.
		return toolongWeight * widthWeight * result;
	}

	protected override void ComputeIKData()
	{
		if(CLHSThrowCommon.s_ExceptionThrowed) { return; }

		if (m_RightArmTransform == null || m_LeftArmTransform == null)
		{
			// Some avatar don't have IK target.. beacuse bone is not humanoid. Adjust correctly!
			// Surelly this's bad manner. but it's faster than correcting avatar asset..
			return;
		}
		
		// With a stage client, only the current keeper's own body is driven; a stunned keeper
		// drops all targets and foot weights and skips the weight computation.
		CGNStageClient sc = CGNStageClient.s_Singleton.m_Value;

		if (sc != null)
		{
			if(sc.m_Computing.m_CurrentKeeper == null) { return; }
			if(sc.m_Computing.m_CurrentKeeper.m_BodyGameObject != gameObject) { return; }

			if(sc.m_Computing.m_CurrentKeeper.m_Status == CGNKeeper.EStatus.STATUS_STUN)
			{
				m_RightHandObj = null;
				m_LeftHandObj = null;
				m_HeadTarget = null;
				m_RightFootWeight = 0.0f;
				m_LeftFootWeight = 0.0f;
				return;
			}

			m_RightFootWeight = 0.0f;
			m_LeftFootWeight = 0.0f;

			// Hands and head follow the ball only while play is running, but the dummy targets are
			// moved onto the ball whenever one exists.
			if(sc.m_Ball != null && sc.m_Computing.m_Status == CGNComputing.EStatus.STATUS_PLAYING)
			{
				m_RightHandObj = m_RightHandDummyTarget;
				m_LeftHandObj = m_LeftHandDummyTarget;
				m_HeadTarget = sc.m_Ball.m_Resource.m_GameObject.transform;
			}
			else
			{
				m_RightHandObj = null;
				m_LeftHandObj = null;
				m_HeadTarget = null;
			}
			
			if(sc.m_Ball != null)
			{
				m_RightHandDummyTarget.transform.position = sc.m_Ball.m_Resource.m_GameObject.transform.position;
				m_LeftHandDummyTarget.transform.position = sc.m_Ball.m_Resource.m_GameObject.transform.position;
			}
		}
		else
		{
			m_RightFootWeight = 0.0f;
			m_LeftFootWeight = 0.0f;
		}

		Vector3 armcenter = (m_RightArmTransform.position + m_LeftArmTransform.position) / 2;

		m_RightHandWeight = ComputeIKWeight(m_RightArmTransform, m_RightHandObj, m_Body, armcenter, true);
		m_LeftHandWeight = ComputeIKWeight(m_LeftArmTransform, m_LeftHandObj, m_Body, armcenter, false);

		if(m_HeadTarget != null)
		{
			Vector3 lookAt = m_HeadTarget.localPosition;
			float lookAtWeight;
			// Head weight comes from the target's local z: 1 below -0.5, 0 above 0, otherwise -2z,
			// e.g. -0.25 gives 0.5; the look-at point is then clamped to z at most -0.2.
			if(sc != null && sc.m_Computing.m_Status == CGNComputing.EStatus.STATUS_PLAYING)
			{
				if(lookAt.z < -0.5)
				{
					lookAtWeight = 1;
				}
				else if (lookAt.z > 0.0f)
				{
					lookAtWeight = 0.0f;
				}
				else
				{
					lookAtWeight = -lookAt.z * 2;
				}
			}
			else
			{
				lookAtWeight = 0;
			}
			m_Animator.SetLookAtWeight(lookAtWeight);
			if(lookAt.z > -0.2f)
			{
				lookAt.z = -0.2f;
			}
			m_Animator.SetLookAtPosition(lookAt);
		}
	}
}
