namespace commerce.Infrastructure
{
	/// <summary>
	/// One reading of a three-axis device sensor.
	/// </summary>
	public struct Vector3
	{
		public Vector3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }
		public double Y { get; }
		public double Z { get; }
	}
}
