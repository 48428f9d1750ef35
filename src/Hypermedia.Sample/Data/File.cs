/*
 * A downloadable file entry that also remembers a reading position and picks a button caption.
 * WriteCurrentPosition and ReadCurrentPosition store and fetch a page number in one registry key
 * under HKLM, using the file's id as the value name. downloadCaption chooses its text from the
 * original_extension and from whether a local copy exists.
 */
using System;
using System.Linq;
using Hypermedia.Sample.Resources;
using System.Windows;

namespace Hypermedia.Sample.Data{
	public class File : Entity
	{
		public  string original_extension {get;set;}
		public  string extension {get;set;}
		public  string url {	get;set;}
		public  string name {	get;set;}

		public string related_file_id {	get;set;}
		public int related_from {	get;set;}

		public int related_to {	get;set;}

		public string direct_url {	get;set;}

		public string check_trial_url {get;set;}

		/// <summary>
		/// Returns true on success. Any exception, such as lacking write access to that hive, is
		/// shown in a message box and reported as false.
		/// </summary>
		public bool WriteCurrentPosition(string pageNumber) /* This is a method that is going to save value to resgistry */
		{
		    bool done = true;  /* creates a boolean variable and sets it to true */


			try {
	
			    Microsoft.Win32.Registry.SetValue (@"HKEY_LOCAL_MACHINE\SOFTWARE\GalrerelCurrentPosition", this.id, pageNumber);

			}
			catch(Exception e)
			{
				MessageBox.Show ("Writing currentPosition Galrerel"+e.Message);
				done = false;
			}
			   /* ends try */
			return done;
		}

		public string ReadCurrentPosition() /* This is a method that is going to read value from resgistry */
		{

			try {
				// "NULL" means absent: GetValue returns it as the default when the value is
				// missing, and ?? covers a missing key. Both cases become "". A stored value that
				// is literally "NULL" also reads as "".
				string result = (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\GalrerelCurrentPosition", this.id,"NULL") ?? "NULL").ToString ();
				if(result != "NULL"){

					return result;

				}
				else{
					return "";

				}
			}
			catch(Exception e)
			{
				MessageBox.Show ("Reading currentPosition Galrerel"+e.Message);
				return "";
			}
			   /* ends try */
			
		}


		public string downloadCaption{
			get{
						try{
							// Looks for Data\{id}.{original_extension} relative to the working
							// directory. A found file and a missing one get separate captions per
							// extension, and unknown extensions or any exception fall back to a
							// generic caption.
							if(System.IO.File.Exists ("Data\\"+this.id+"."+this.original_extension))
							{

							switch(this.original_extension){
								case "pdf":
									return "مشاهده";
								case "zip":
									return "مشاهده";
								case "epub":
									return "مشاهده";
								case "mp3":
									return "گوش دادن";
								case "mp4":
									return "تماشا";
								default:
									return "دریاف فایل";
							}

						}
						else{
							switch(this.original_extension){
								case "pdf":
									return "دریافت و مشاهده";
								case "zip":
									return "دریافت و مشاهده";
								case "epub":
									return "دریافت و مشاهده";
								case "mp3":
									return "دریافت و گوش دادن";
								case "mp4":
									return "دریافت و تماشا";
								default:
									return "دریاف فایل";
							}

						}
						}
						catch(Exception){
							return "دریافت فایل";
						}
					}
		}

	}
}
