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
}
