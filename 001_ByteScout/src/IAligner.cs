/// <summary>
/// Align takes a float array and a linked list of int indices, and returns an int.
/// </summary>
internal interface IAligner
{
	int Align(float[] values, System.Collections.Generic.LinkedList<int> indices);
}
