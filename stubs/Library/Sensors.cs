// Stand-in for the phone's G-sensor library. There is no sensor here unless the environment
// variable GREMOTE_GSENSOR names a text file holding "x y z" in g; each reading reads that file.
using System;
using System.Globalization;
using System.IO;

namespace Sensors
{
	public struct GVector
	{
		public double X;
		public double Y;
		public double Z;
	}

	public interface IGSensor
	{
		GVector GetGVector();
	}

	public static class GSensorFactory
	{
		public static IGSensor CreateGSensor()
		{
			string path = Environment.GetEnvironmentVariable("GREMOTE_GSENSOR");
			if (string.IsNullOrEmpty(path))
				return null;
			return new FileGSensor(path);
		}
	}

	class FileGSensor : IGSensor
	{
		private string path;

		public FileGSensor(string path)
		{
			this.path = path;
		}

		public GVector GetGVector()
		{
			string[] v = File.ReadAllText(path).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			GVector g;
			g.X = double.Parse(v[0], CultureInfo.InvariantCulture);
			g.Y = double.Parse(v[1], CultureInfo.InvariantCulture);
			g.Z = double.Parse(v[2], CultureInfo.InvariantCulture);
			return g;
		}
	}
}
