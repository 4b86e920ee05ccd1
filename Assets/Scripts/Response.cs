using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One packet for the game server: its id and its text body.
/// </summary>
public class Response
{
	public PacketID PacketID;
	public string Body;

	public Response(PacketID packetId, string body)
	{
		PacketID = packetId;
		Body = body;
	}

	/// <summary>
	/// The packet on the wire: two bytes of length (of the id and the body, low byte first), the id
	/// byte, then the body in ASCII.
	/// </summary>
	public byte[] ToBytes()
	{
		byte[] body = Encoding.ASCII.GetBytes(Body);
		byte[] bytes = new byte[body.Length + 3];
		bytes[0] = (byte)(body.Length + 1);
		bytes[1] = (byte)((body.Length + 1) >> 8);
		bytes[2] = (byte)PacketID;
		Array.Copy(body, 0, bytes, 3, body.Length);
		return bytes;
	}

	/// <summary>
	/// Takes every whole packet from the front of the bytes received so far; a partial one stays
	/// until the rest arrives.
	/// </summary>
	public static List<Response> Read(List<byte> received)
	{
		List<Response> responses = new List<Response>();
		while (received.Count >= 2)
		{
			int length = received[0] | received[1] << 8;
			if (received.Count < length + 2)
				break;
			string body = Encoding.ASCII.GetString(received.GetRange(3, length - 1).ToArray());
			responses.Add(new Response((PacketID)received[2], body));
			received.RemoveRange(0, length + 2);
		}
		return responses;
	}
}
