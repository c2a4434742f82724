/*
 * Bends a flat mesh by pushing each vertex along the axis normal to the mesh's plane. The push
 * grows with the square of the vertex's coordinate on a chosen base axis. Reset guesses the plane
 * from the first vertex. SetMesh flattens the mesh through ResetMesh before applying the curve, so
 * repeated calls do not stack. The sharedMesh is edited, so every object using that mesh asset
 * changes too.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 曲面网格
/// </summary>
[ExecuteInEditMode]
public class SurfaceMesh : MonoBehaviour
{   
	[Tooltip("开关")]
	[SerializeField]
	private bool enable = false;
	/// <summary>
	/// YZ平面的主体
	/// </summary>
	
    [SerializeField]
	[Tooltip("内曲基轴")]
	private EnumPlaneYZ 基轴YZ = EnumPlaneYZ.BaseY;//YZ基轴
	
	/// <summary>
	/// XZ平面的主体
	/// </summary>
	[Tooltip("内曲基轴")]
	[SerializeField]
	private EnumPlaneXZ 基轴XZ = EnumPlaneXZ.BaseX;//XZ基轴
	
	/// <summary>
	/// XY平面的主体
	/// </summary>
	[SerializeField]
	[Tooltip("内曲基轴")]
	private EnumPlaneXY 基轴XY = EnumPlaneXY.BaseX;//XY基轴
	
	/// <summary>
	/// 弧度的幅度
	/// </summary>
	[Tooltip("粗调")]
	[SerializeField]
	[Range(-5f, 5f)]
	private float extent = 0f;
	/// <summary>
	/// Stored copy that Update compares against extent.
	/// </summary>
	private float _extent = 0f;
	/// <summary>
	/// 微调
	/// </summary>
	[Tooltip("细调")]
	[Range(-5f, 5f)]
	[SerializeField]
	public float subtleExtent = 0f;
	private float _subtleExtent = 0f;
	/// <summary>
	/// 使用枚举来描述扭曲的方向，可以改变平板平铺的方向来实现
	/// </summary>
	[SerializeField]
	[Tooltip("网格扭曲的朝向")]
	public EnumAxis axis轴向 = EnumAxis.网格在X_Y平面曲向Z轴;
	/// <summary>
	/// The plane the mesh was last flattened to; ResetMesh compares it with axis轴向 to detect a
	/// changed orientation.
	/// </summary>
	private EnumAxis _axis轴向 = EnumAxis.网格在X_Y平面曲向Z轴;
	/// <summary>
	/// 为了从脚本获取平板对象的Align轴属性信息
	/// </summary>
	public enum EnumAxis
	{
		网格在Y_Z平面曲向X轴, 网格在X_Z平面曲向Y轴, 网格在X_Y平面曲向Z轴		
	}
	
	private enum EnumPlaneYZ
	{
		BaseY, BaseZ	
	}
	
	private enum EnumPlaneXZ
	{
		BaseX, BaseZ	
	}
	
	private enum EnumPlaneXY
	{
		BaseX, BaseY
	}
	
	private void Reset()
	{
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		Debug.Log("Mesh:" + mesh.vertices[0].ToString("F3"));
		
		Debug.Log("Mesh:" + mesh.vertices[0].x);
		Debug.Log("Mesh:" + mesh.vertices[0].y);
		Debug.Log("Mesh:" + mesh.vertices[0].z);
		// 获取图片平板的原始顶点坐标，需要确定该物体的某个轴（x,y,z）上的顶点均为0，所以需要对三个判断得到的条件进行if判断，提示给用户
		if(Mathf.Abs(mesh.vertices[0].x) <= 0.001f)
		{
			axis轴向 = EnumAxis.网格在Y_Z平面曲向X轴;
			Debug.Log("网格在Y_Z平面曲向X轴");
		}
		else if(Mathf.Abs(mesh.vertices[0].y) <= 0.001f)
		{
			axis轴向 = EnumAxis.网格在X_Z平面曲向Y轴;
			Debug.Log("网格在X_Z平面曲向Y轴");
		}
		else if(Mathf.Abs(mesh.vertices[0].z) <= 0.001f)
		{
			axis轴向 = EnumAxis.网格在X_Y平面曲向Z轴;
			Debug.Log("网格在X_Y平面曲向Z轴");
		}
		else
		{
			Debug.LogError("要操作的物体三个轴的顶点均不为0，请检测");
		}
	}
	
	[ContextMenu("SetMesh")]
	private void SetMesh()
	{
		ResetMesh();
		
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		Vector3[] vertices = mesh.vertices;

		// 存储需要的原始数据
		List<Vector3> verticeList = new List<Vector3>();
		for(int i = 0; i < vertices.Length; i++)
		{	
			Vector3 v = Vector3.zero;
			float z = 0f;
			switch(axis轴向)
			{
                // 位移的方式实现内曲
				case EnumAxis.网格在Y_Z平面曲向X轴:
					//进行粗调和细调操作
					switch(基轴YZ)
					{
						case EnumPlaneYZ.BaseY:
							// The offset is extent·c² plus |subtleExtent·c²·0.5|. For example,
							// extent 2, subtleExtent -1 and y 0.5 give 0.5 + 0.125 = 0.625, scaled
							// below to 0.00625. Because of the Abs, a negative fine value bends
							// the same way as a positive one.
							z = extent * vertices[i].y * vertices[i].y + Mathf.Abs(subtleExtent * vertices[i].y * vertices[i].y * 0.5f);
							break;
						case EnumPlaneYZ.BaseZ:
							z = extent * vertices[i].z * vertices[i].z + Mathf.Abs(subtleExtent * vertices[i].z * vertices[i].z * 0.5f);
							break;
					}
					// Only X moves, so Y and Z keep their values.
					v = vertices[i] + new Vector3(z * 0.01f, 0, 0);
					break;
					
				case EnumAxis.网格在X_Z平面曲向Y轴:
					switch(基轴XZ)
					{
						case EnumPlaneXZ.BaseX:
							z = extent * vertices[i].x * vertices[i].x + Mathf.Abs(subtleExtent * vertices[i].x * vertices[i].x * 0.5f);
							break;
						case EnumPlaneXZ.BaseZ:
							z = extent * vertices[i].z * vertices[i].z + Mathf.Abs(subtleExtent * vertices[i].z * vertices[i].z * 0.5f);
							break;
					}
					v = vertices[i] + new Vector3(0, z * 0.01f, 0);
					break;
					
				case EnumAxis.网格在X_Y平面曲向Z轴:
					switch(基轴XY)
					{
						case EnumPlaneXY.BaseX:
							z = extent * vertices[i].x * vertices[i].x + Mathf.Abs(subtleExtent * vertices[i].x * vertices[i].x * 0.5f);
							break;
						case EnumPlaneXY.BaseY:
							z = extent * vertices[i].y * vertices[i].y + Mathf.Abs(subtleExtent * vertices[i].y * vertices[i].y * 0.5f);
							break;
					}
					v = vertices[i] + new Vector3(0, 0, z * 0.01f);
					break;
			}
			verticeList.Add(v);
		}
        mesh.SetVertices(verticeList);
	}
	
	///<summary>
	/// 为了不让顶点产生堆积(必须使用局部坐标)
	///</summary>
	[ContextMenu("ResetMesh")]
	private void ResetMesh()
	{
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		Vector3[] vertices = mesh.vertices;
		List<Vector3> verticeList = new List<Vector3>();
		
		Vector3 v = Vector3.zero;
		
		//写入外部修改脚本的Align轴的值，改成脚本内修改
		if(_axis轴向 != axis轴向)
		{
			for(int i = 0; i < vertices.Length; i++)
			{
				switch(_axis轴向)
				{
					case EnumAxis.网格在Y_Z平面曲向X轴:
						v = new Vector3(0, vertices[i].y, vertices[i].z);
						break;
					case EnumAxis.网格在X_Z平面曲向Y轴:
						v = new Vector3(vertices[i].x, 0, vertices[i].z);
						break;
					case EnumAxis.网格在X_Y平面曲向Z轴:
						v = new Vector3(vertices[i].x, vertices[i].y, 0);
						break;
				}
				verticeList.Add(v);
            }
            mesh.SetVertices(verticeList);
			_axis轴向 = axis轴向;
		}
		//重置上一步的矩阵坐标(摧毁指针时会报错：MeshCollider ves == 0，因为这实际是修改已经并不存在的Mesh)
		vertices = null;
		// mesh.vertices returns a copy, so the array is read again to pick up the vertices just
		// written.
		vertices = mesh.vertices;
		v = Vector3.zero;
		verticeList.Clear();
		// Zeroing the normal coordinate removes any earlier curve; on the X_Y plane, (0.5, 0.2,
		// 0.00625) becomes (0.5, 0.2, 0).
		for(int i = 0; i < vertices.Length; i++)
		{
			switch(axis轴向)
			{
				case EnumAxis.网格在Y_Z平面曲向X轴:
					v = new Vector3(0, vertices[i].y, vertices[i].z);
					break;
				case EnumAxis.网格在X_Z平面曲向Y轴:
					v = new Vector3(vertices[i].x, 0, vertices[i].z);
					break;
				case EnumAxis.网格在X_Y平面曲向Z轴:
					v = new Vector3(vertices[i].x, vertices[i].y, 0);
					break;
			}
        	verticeList.Add(v);
		}
        mesh.SetVertices(verticeList);
	}
	
	private void Update()
	{
		if(!enable)
			return;
		
		// With ExecuteInEditMode this also runs in the editor, rebuilding only while enable is on
		// and a slider differs from its stored copy.
		if(extent != _extent || subtleExtent != _subtleExtent)
		{
			SetMesh();
		}
	}
}
