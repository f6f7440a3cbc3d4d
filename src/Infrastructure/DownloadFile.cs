/*
 * Describes a downloadable file by a tag, a folder, a name and an extension. Its Equals and
 * GetHashCode use those four strings, so equal descriptions can be matched or used as keys.
 */
using System;
using Xamarin.Forms;
using Plugin.Connectivity;
using commerce.Controls;
using System.Net.Http;

namespace commerce.Infrastructure
{
	// Download Events
	public class DownloadFile
	{
		public string DownloadTag;
		public string Filename;
		public string FileExtension;
		public string Folder;

		public string FilenameAndExtension
		{
			get
			{
				// The result of aka.bje.cK() and the extension are appended only when
				// FileExtension differs from what aka.bje.G() returns; otherwise Filename is
				// returned alone.
				return Filename + (FileExtension != aka.bje.G() ? aka.bje.cK() + FileExtension : aka.bje.G());
			}
		}

		public DownloadFile(string DownloadTag, string Folder, string Filename, string FileExtension)
		{
			this.DownloadTag = DownloadTag;
			this.Filename = Filename;
			this.Folder = Folder;
			this.FileExtension = FileExtension;
		}

		public override bool Equals(object obj)
		{
			if (obj is DownloadFile)
			{
				var t = (DownloadFile)obj;
				return object.Equals(DownloadTag, t.DownloadTag) &&
					object.Equals(Filename, t.Filename) &&
					object.Equals(Folder, t.Folder) &&
					object.Equals(FileExtension, t.FileExtension);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// A null field counts as 0 and the field hashes are XORed, so descriptions that Equals
			// treats as equal get the same hash.
			return (DownloadTag != null ? DownloadTag.GetHashCode() : 0) ^
				(Filename != null ? Filename.GetHashCode() : 0) ^
				(Folder != null ? Folder.GetHashCode() : 0) ^
				(FileExtension != null ? FileExtension.GetHashCode() : 0);
		}
	}
}
