using System;
using System.IO;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	/// A file stream that keeps to a maximum length: when a write would pass it, the file becomes
	/// backup 1 (name.1), older backups move up by one, the oldest past the backup count is deleted, and
	/// writing goes on in a new empty file.
	/// </summary>
	public class FileStreamWithBackup : Stream
	{
		private readonly string sFileName;
		private readonly long lMaxFileLength;
		private readonly int iMaxBackups;
		private FileStream stream;

		public FileStreamWithBackup(string sFileName, long lMaxFileLength, int iMaxBackups, FileMode mode)
		{
			if (string.IsNullOrEmpty(sFileName))
				throw new ArgumentException("Missing file name.", "sFileName");
			if (lMaxFileLength <= 0)
				throw new ArgumentOutOfRangeException("lMaxFileLength");
			this.sFileName = Path.GetFullPath(sFileName);
			this.lMaxFileLength = lMaxFileLength;
			this.iMaxBackups = Math.Max(iMaxBackups, 0);
			stream = new FileStream(this.sFileName, mode, FileAccess.Write, FileShare.Read);
			if (mode == FileMode.Append || mode == FileMode.OpenOrCreate)
				stream.Seek(0, SeekOrigin.End);
		}

		private string BackupName(int i) => sFileName + "." + i;

		private void Rotate()
		{
			stream.Close();
			if (iMaxBackups > 0)
			{
				File.Delete(BackupName(iMaxBackups));
				for (int i = iMaxBackups - 1; i >= 1; i--)
					if (File.Exists(BackupName(i)))
						File.Move(BackupName(i), BackupName(i + 1));
				File.Move(sFileName, BackupName(1));
			}
			stream = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// a record is never split: it goes whole into a new file when it doesn't fit
			if (stream.Length > 0 && stream.Length + count > lMaxFileLength)
				Rotate();
			stream.Write(buffer, offset, count);
			stream.Flush();
		}

		public override bool CanRead => false;
		public override bool CanSeek => false;
		public override bool CanWrite => stream.CanWrite;
		public override long Length => stream.Length;
		public override long Position { get => stream.Position; set => throw new NotSupportedException(); }
		public override void Flush() => stream.Flush();
		public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
		public override void SetLength(long value) => throw new NotSupportedException();

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				stream.Dispose();
			base.Dispose(disposing);
		}
	}
}
