using System;
using System.Collections.Generic;
using UnityEngine;
using TALDELOR;

/// <summary>
/// The blob shadow under a character: a flat object on the ground that follows his feet.
/// </summary>
public class CGNCharacterShadow : IDisposable
{
	public const string c_ShadowResourceName = "MESH/shadow";
	/// <summary>Height above the ground, so the shadow is not hidden in it.</summary>
	public const float c_GroundOffset = 0.01f;

	public GameObject m_GameObject;

	public CGNCharacterShadow()
	{
		GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>(c_ShadowResourceName);
		m_GameObject = (prefab != null) ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject("shadow");
		m_GameObject.name = "shadow";
	}

	public void Dispose()
	{
		CLHSUtilFuncs.DestroyGameObject(ref m_GameObject);
	}

	public void SetScale(float scale)
	{
		m_GameObject.transform.localScale = new Vector3(scale, 1.0f, scale);
	}

	public void Show()
	{
		m_GameObject.SetActive(true);
	}

	public void Hide()
	{
		m_GameObject.SetActive(false);
	}

	/// <summary>
	/// The shadow goes under the given point, on the ground.
	/// </summary>
	public void SetPosition(Vector3 pos)
	{
		m_GameObject.transform.position = new Vector3(pos.x, c_GroundOffset, pos.z);
	}

	/// <summary>
	/// Tilts the shadow about x (degrees), as for a character off the ground.
	/// </summary>
	public void SetXRotation(float degree)
	{
		m_GameObject.transform.localRotation = Quaternion.Euler(degree, 0.0f, 0.0f);
	}
}

/// <summary>
/// The spectators of the stadium: every child of the scene's "Crowd" object bobs up and down on
/// its own phase while the crowd moves.
/// </summary>
public class CGNCrowdControl : IDisposable
{
	public const string c_CrowdObjectName = "Crowd";
	public const float c_BobHeight = 0.1f;
	public const float c_BobSpeed = 8.0f;

	private List<Transform> m_Members = new List<Transform>();
	private List<Vector3> m_BasePositions = new List<Vector3>();
	private List<float> m_Phases = new List<float>();
	private float m_Time;

	public CGNCrowdControl()
	{
	}

	/// <summary>
	/// Takes the spectators of the loaded scene (none when it has no crowd).
	/// </summary>
	public void Init()
	{
		Dispose();
		GameObject crowd = GameObject.Find(c_CrowdObjectName);
		if (crowd == null)
		{
			return;
		}
		foreach (Transform member in crowd.transform)
		{
			m_Members.Add(member);
			m_BasePositions.Add(member.localPosition);
			m_Phases.Add(UnityEngine.Random.value * Mathf.PI * 2.0f);
		}
	}

	/// <summary>
	/// Moves the spectators one frame; when not moving they stand at their places.
	/// </summary>
	public void Update(bool moving)
	{
		m_Time += CLHSTime.s_DeltaTime;
		for (int i = 0; i < m_Members.Count; i++)
		{
			if (m_Members[i] == null)
			{
				continue;
			}
			Vector3 pos = m_BasePositions[i];
			if (moving)
			{
				pos.y += Mathf.Abs(Mathf.Sin(m_Time * c_BobSpeed + m_Phases[i])) * c_BobHeight;
			}
			m_Members[i].localPosition = pos;
		}
	}

	public void Dispose()
	{
		m_Members.Clear();
		m_BasePositions.Clear();
		m_Phases.Clear();
		m_Time = 0.0f;
	}
}

/// <summary>
/// A stage's template (its scene's setting). The battle framework hands its template to the
/// stage it creates; none is set in this game, every match plays on the same ground.
/// </summary>
public class CGNStageTemplate
{
}
