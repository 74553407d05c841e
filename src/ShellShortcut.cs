namespace SyveTia.Common.Windows.File
{
	/// <summary>
	/// Writes a Windows shell link (.lnk) in the Shell Link Binary File Format [MS-SHLLINK]:
	/// a header, a LinkInfo with the local target path, the name and working directory strings
	/// and a terminal block.
	/// </summary>
	public class ShellShortcut
	{
		private static readonly System.Guid LinkCLSID = new System.Guid("00021401-0000-0000-C000-000000000046");
		private const int HasLinkInfo = 0x02;
		private const int HasName = 0x04;
		private const int HasWorkingDir = 0x10;
		private const int IsUnicode = 0x80;
		private const int LinkInfoHeaderSize = 0x1C;
		private const int VolumeIDSize = 0x11;

		private string linkPath;

		public ShellShortcut(string linkPath)
		{
			this.linkPath = linkPath;
		}

		public string Description { get; set; }
		public string Path { get; set; }
		public string WorkingDirectory { get; set; }

		public void Save()
		{
			int linkFlags = HasLinkInfo | IsUnicode;
			if (!string.IsNullOrEmpty(Description))
			{
				linkFlags |= HasName;
			}
			if (!string.IsNullOrEmpty(WorkingDirectory))
			{
				linkFlags |= HasWorkingDir;
			}
			byte[] localBasePath = System.Text.Encoding.Default.GetBytes(Path + "\0");
			int localBasePathOffset = LinkInfoHeaderSize + VolumeIDSize;
			int commonPathSuffixOffset = localBasePathOffset + localBasePath.Length;

			using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Create(linkPath)))
			{
				// ShellLinkHeader: times, file size, icon index and hot key stay zero.
				writer.Write(0x4C);
				writer.Write(LinkCLSID.ToByteArray());
				writer.Write(linkFlags);
				writer.Write(new byte[36]);
				writer.Write(1); // SW_SHOWNORMAL
				writer.Write(new byte[12]);

				// LinkInfo with VolumeIDAndLocalBasePath, an empty volume label and an empty
				// CommonPathSuffix.
				writer.Write(commonPathSuffixOffset + 1);
				writer.Write(LinkInfoHeaderSize);
				writer.Write(1);
				writer.Write(LinkInfoHeaderSize);
				writer.Write(localBasePathOffset);
				writer.Write(0);
				writer.Write(commonPathSuffixOffset);
				writer.Write(VolumeIDSize);
				writer.Write(3); // DRIVE_FIXED
				writer.Write(0);
				writer.Write(0x10);
				writer.Write((byte)0);
				writer.Write(localBasePath);
				writer.Write((byte)0);

				if ((linkFlags & HasName) != 0)
				{
					WriteStringData(writer, Description);
				}
				if ((linkFlags & HasWorkingDir) != 0)
				{
					WriteStringData(writer, WorkingDirectory);
				}
				writer.Write(0);
			}
		}

		private static void WriteStringData(System.IO.BinaryWriter writer, string value)
		{
			writer.Write((ushort)value.Length);
			writer.Write(System.Text.Encoding.Unicode.GetBytes(value));
		}
	}
}
