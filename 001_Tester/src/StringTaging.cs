using System;
using System.IO;
namespace Tester
{
	class StringTaging{
		
		/// <summary>
		/// Threshold in tag units: a closest distance above 4 gives no match.
		/// </summary>
		const int MAX_TAG_DISTANCE=4;
		
		StreamReader data;
		StreamReader log ;
		
		int[] tags;
		string[] logs;
		
		
		public StringTaging(string dataFile, string logFile){
			data = new StreamReader(dataFile);
			log = new StreamReader(logFile);
		}
		
		public string[] getIds(){
			Parser par = new Parser();
			
			/* Reading log lines */
			par.logFirstLine(log.ReadLine());
			int logNb = par.nbLogs;
			logs = new string[logNb];
			tags = new int[logNb];
			
			log.ReadLine();
			for (int i=0; i<logNb; i++){
				par.logLine(log.ReadLine());
				tags[i] = par.logTag;
				logs[i] = par.log;
			}
			
			/* Reading data lines */
			string line = data.ReadLine();
			par.firstLine(line);
			int nb = par.nbStrings;
			
			
			/* If no data or no tags, we stop here */
			if (nb == 0 || logNb == 0){
				data.Close();
				log.Close();
				return null;
			}
			
			string[] ids = new string[nb];
			
			data.ReadLine();
			
			/* For each data string */
			for (int i=0; i<nb; i++){

				par.tagLine(data.ReadLine());
				string byTag = associate(par.tag);
				
				if (byTag == null){
					byTag = "____ ____ _ __ __";
				}
				ids[i] = ""+(i+1)+"= "+byTag;
				data.ReadLine();
				
				// Skips the rest of this data block up to a blank line or end of file.
				do{} while(!string.IsNullOrEmpty(data.ReadLine()));
			}
			
			data.Close();
			log.Close();
			return ids;
		}
		
		/* Finding the associated tag in the logs */
		string associate(int tag){
			int i;
			int min = Math.Abs(tag - tags[0]);
			
			// Stops at the first log whose distance grows, so tags must be sorted ascending; i-1
			// is then the closest. If the loop ends without a break, i equals logs.Length and i-1
			// is the last log.
			for (i=1; i<logs.Length; i++){
				
				/* If we stepped beyond the closest log, to stop with the previous log's index */
				if ( Math.Abs(tags[i]-tag) > min) break;
				
				min = Math.Abs(tags[i]-tag);
			}
			
			if (min > MAX_TAG_DISTANCE){
				return null;
			}
			return logs[i-1];
		}
		
		public void closeFiles(){
			data.Close();
			log.Close();
		}
	}
}
