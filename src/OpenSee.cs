using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace OpenSee
{
	/// <summary>
	/// Receives the face tracker's UDP packets and keeps the latest face of each face id.
	/// </summary>
	public class OpenSee : MonoBehaviour
	{
		public string listenAddress = "127.0.0.1";
		public int listenPort = 21573;
		/// <summary>
		/// Null until the first face has arrived.
		/// </summary>
		public OpenSeeData[] trackingData;
		// One packet is one face, little-endian: int32 face id, float32 width and height, then 66
		// pairs of float32 x, y.
		const int packetLength = 12 + 66 * 8;
		Dictionary<int, OpenSeeData> faces = new Dictionary<int, OpenSeeData>();
		UdpClient socket;

		void OnEnable()
		{
			socket = new UdpClient(new IPEndPoint(IPAddress.Parse(listenAddress), listenPort));
		}

		void OnDisable()
		{
			socket.Close();
		}

		// Reads what has arrived without blocking.
		void Update()
		{
			IPEndPoint sender = null;
			while (socket.Available > 0)
			{
				byte[] packet = socket.Receive(ref sender);
				if (packet.Length != packetLength) continue;
				OpenSeeData face = new OpenSeeData();
				face.cameraResolution = new Vector2(Float(packet, 4), Float(packet, 8));
				face.points = new Vector2[66];
				for (int i = 0; i < 66; i++)
				{
					face.points[i] = new Vector2(Float(packet, 12 + i * 8), Float(packet, 16 + i * 8));
				}
				faces[BinaryPrimitives.ReadInt32LittleEndian(packet)] = face;
				trackingData = faces.Values.ToArray();
			}
		}

		static float Float(byte[] packet, int offset) => BinaryPrimitives.ReadSingleLittleEndian(packet.AsSpan(offset));
	}
}
