using UnityEngine;

namespace CyraLio {
	public class CWMath  {

		public CWMath()
		{
		}

		/// <summary>
		/// 1280x720 기준 로컬 포지션 -> mouse position(화면 좌표)으로 변환
		/// </summary>
		public static Vector3 ConvertMousePos(GameObject gg)
		{
			return ConvertMousePos(gg.transform.localPosition);
		}

		public static Vector3 ConvertMousePos(Vector3 vPos)
		{
			Vector3 vMousePos = new Vector3();
			float scaleX = Screen.width / 1280f;
			float scaleY = Screen.height / 720f;

			vMousePos.x = vPos.x + 640;
			vMousePos.y = vPos.y + 360;
			
			vMousePos.x *= scaleX;
			vMousePos.y *= scaleY;

			return vMousePos;
		}

		/// <summary>
		/// 마우스포지션으로 부터 로컬 포지션 변환 640x360 화면 좌표로 변환
		/// </summary>
		public static Vector3 ConvertByMousePos(Vector3 vMousePos)
		{
			Vector3 vResult = new Vector3();
			float scaleOfScreenX = (1280f / Screen.width);
			float scaleOfScreenY = (720f / Screen.height);
			
			vMousePos.x *= scaleOfScreenX;
			vMousePos.y *= scaleOfScreenY;
			
			vResult.x = (vMousePos.x - 640f);
			vResult.y = (vMousePos.y - 360f);

			return vResult;
		}

		/// <summary>
		/// Vector 두개의 거리 제곱 연산(XZ평면으로 변환 후)
		/// </summary>
		public static float VectorDistSQ(Vector3 v1, Vector3 v2)
		{
			return (v1.x - v2.x) * (v1.x - v2.x) + (v1.z - v2.z) * (v1.z - v2.z);
		}

		/// <summary>
		/// 입력한 벡터 방향을 Yaw(Y축 회전) 계산
		/// </summary>
		public static Vector3 CalYaw(float fYaw, Vector3 vForward)
		{
			Quaternion qAngle = Quaternion.Euler(new Vector3(0f, fYaw, 0f));

			return (qAngle * vForward);
		}

		/// <summary>
		/// 입력한 벡터 방향을 Pitch(X축 회전) 계산
		/// </summary>
		public static Vector3 CalPitch(float fPitch)
		{
			Quaternion qAngle = Quaternion.Euler(new Vector3(fPitch, 0f, 0f));

			return (qAngle * Vector3.forward);
		}

		/// <summary>
		/// Pitch 벡터 + Yaw 회전한 vForward 벡터를 Normalize한 Vector3 반환
		/// </summary>
		public static Vector3 CalAngle(float fYaw, float fPitch, Vector3 vForward)
		{
			Vector3 vResult = CalPitch(fPitch) + CalYaw(fYaw, vForward);
			vResult.Normalize();
			return vResult;
		}

		/// <summary>
		/// XZ평면 방향 벡터의 Yaw 각도(0~360도) 계산
		/// </summary>
		public static float CalRadian_Yaw(Vector3 vDir)
		{
			float fAngle = 0f;
			if (vDir.x > 0f)
			{
				fAngle = (-Mathf.Atan(vDir.z/vDir.x) + (Mathf.PI/2));
			}
			else if (vDir.x == 0f)
			{
				if (vDir.z > 0f)
				{
					fAngle = 0f;
				}
				else
				{
					fAngle = Mathf.PI;
				}
			}
			else
			{
				fAngle = (-Mathf.Atan(vDir.z/vDir.x) - (Mathf.PI/2));
			}
			return ((360f+ (fAngle*Mathf.Rad2Deg)) % 360f);
		}
	}
}
