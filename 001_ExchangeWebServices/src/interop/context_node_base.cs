namespace msclr.interop
{
	/// <summary>
	/// The base of the marshalling context's nodes: each node owns one converted value until it is
	/// disposed.
	/// </summary>
	internal abstract class context_node_base
	{
	}
}
