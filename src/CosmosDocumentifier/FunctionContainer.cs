/*
 * Pairs a scanned function name with its argument texts in source order, and prints them back as a
 * call such as Name(a, b) for the error output in Main.
 */
namespace CosmosDocumentifier
{
	using System.Collections;
	
	public class FunctionContainer
	{
		private string mFunctionName;
		private ArrayList mFunctionArgs;
		
		public string FunctionName
		{
			get
			{
				return mFunctionName;
			}
		}
		
		public ArrayList FunctionArgs
		{
			get 
			{
				return mFunctionArgs;
			}
		}
		
		public FunctionContainer(string functionName, ArrayList functionArgs)
		{
			mFunctionName = functionName;
			mFunctionArgs = functionArgs;
		}
		
		/// <summary>
		/// An empty argument list prints as Name().
		/// </summary>
		public override string ToString()
		{
			string retString = mFunctionName + "(";
			for(int i = 0; i < mFunctionArgs.Count; i++)
			{
				retString += mFunctionArgs[i].ToString();
				if(i < mFunctionArgs.Count-1) retString += ", ";
			}
			retString += ")";
			return retString;
		}
	}
}
