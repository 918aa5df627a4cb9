/// <summary>
/// Holds one parameter-grid row as four strings, all empty when built, plus flags; a new row starts
/// optional and user-defined, with used_ at zero.
/// </summary>
public class ParamGridRow
{
	private string name_;

	private string value_;

	private string validation_;

	private string description_;

	private bool userDefined_;

	public bool optional
	{
		get
		{
			// A user-defined row always reads as optional, so setting optional to false has an
			// effect only while userDefined is false; for example, optional_ false with
			// userDefined true still reads true.
			return this.optional_ || this.userDefined_;
		}
		set
		{
			this.optional_ = value;
		}
	}

	public bool optional_;

	public string name
	{
		get
		{
			return this.name_;
		}
		set
		{
			this.name_ = value;
		}
	}

	public string value
	{
		get
		{
			return this.value_;
		}
		set
		{
			this.value_ = value;
		}
	}

	public string validation
	{
		get
		{
			return this.validation_;
		}
		set
		{
			this.validation_ = value;
		}
	}

	public string description
	{
		get
		{
			return this.description_;
		}
		set
		{
			this.description_ = value;
		}
	}

	public bool userDefined
	{
		get
		{
			return this.userDefined_;
		}
		set
		{
			this.userDefined_ = value;
		}
	}

	public int used_;

	public ParamGridRow()
	{
		this.name_ = string.Empty;
		this.value_ = string.Empty;
		this.validation_ = string.Empty;
		this.description_ = string.Empty;
		this.optional_ = true;
		this.userDefined_ = true;
		this.used_ = 0;
	}
}
