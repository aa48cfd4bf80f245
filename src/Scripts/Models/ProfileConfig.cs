using System;
using System.Runtime.Serialization;

/// <summary>
/// This class holds a collection of data regarding a profile object:
/// - Identifier
/// - Name
/// - TM_ESWAP_PRO_MODULE_GEOGRAPHY
/// - TM_DEVICE_CONTROL_MAPPING_STATE
/// 
/// Note that in case the IsSlotProfile flag is true, the Name and Identifier fields have different meanings:
/// - Identifier is the PcTag of the profile
/// - Name is read from the eswap device
/// </summary>
[DataContract]
public class ProfileConfig
{
    #region Identifier

    [DataMember(IsRequired = true)]
    public string Identifier { get; private set; }

    #endregion

    #region Name

    [DataMember(IsRequired = true)]
    public string Name { get; private set; }

    #endregion

    #region Geography

    [DataMember(IsRequired = true)]
    public GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY Geography { get; private set; }

    #endregion

    #region MappingState

    [DataMember(IsRequired = true)]
    public GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE MappingState { get; private set; }

    #endregion

    #region IsSlotProfile

    public bool IsSlotProfile { get; private set; }

    public bool left = false;
    public bool right = false;

    #endregion

    #region Constructors

    /// <summary>
    /// Public constructor for this class. Note that generates an UUID as a value for the Identifier property.
    /// </summary>
    /// <param name="profileName">Name of the profile</param>
    /// <param name="geography">Current geography setting</param>
    /// <param name="mappingState">Mapping state</param>
    /// <param name="isSlotProfile">Flag that shows if this profile is a slot profile</param>
    public ProfileConfig(string profileName, GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography, GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState, bool isSlotProfile=false)
    {
        Identifier = Guid.NewGuid().ToString();

        this.Name = profileName;
        this.Geography = geography;
        this.MappingState = mappingState;
        this.IsSlotProfile = isSlotProfile;
    }

    /// <summary>
    /// Constructor for a slot profile.
    /// </summary>
    /// <param name="profileName">Name of the profile</param>
    /// <param name="identifier">Identifier value (should be pcTag for the new profile object)</param>
    /// <param name="geography">Current geography setting</param>
    /// <param name="mappingState">Mapping state</param>
    public ProfileConfig(string profileName, string identifier, GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography, GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState)
    {
        this.Identifier = identifier;
        this.Name = profileName;
        this.Geography = geography;
        this.MappingState = mappingState;
        this.IsSlotProfile = true;
    }

    /// <summary>
    /// Parameterless constructor for the class.
    /// </summary>
    public ProfileConfig()
    {

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Renames the current profile
    /// </summary>
    /// <param name="newName">New name value</param>
    public void Rename(string newName)
    {
        this.Name = newName;
    }

    /// <summary>
    /// Updates the mapping state with the new value
    /// </summary>
    /// <param name="mappingState">New mapping state object</param>
    public void UpdateMappingState(GarbenixEGMapper.TM_DEVICE_CONTROL_MAPPING_STATE mappingState)
    {
        this.MappingState = mappingState;
    }

    /// <summary>
    /// Updates the geography with the new value
    /// </summary>
    /// <param name="geography">New geography object</param>
    public void UpdateGeography(GarbenixEGMapper.TM_ESWAP_PRO_MODULE_GEOGRAPHY geography)
    {
        this.Geography = geography;
    }

    /// <summary>
    /// Creates a deep-copy for the given profile object
    /// </summary>
    /// <param name="newIdentifier"></param>
    public ProfileConfig Copy(bool newIdentifier = true)
    {
        ProfileConfig newProfile = new ProfileConfig();

        if (newIdentifier)
        {
            newProfile.Identifier = Guid.NewGuid().ToString();
        }
        else
        {
            newProfile.Identifier = this.Identifier;
        }
        newProfile.Name = this.Name;
        newProfile.Geography = this.Geography;
        newProfile.MappingState = this.MappingState;
        newProfile.IsSlotProfile = false; // a copy should always be unlocked to be able to modify it

        return newProfile;
    }

    #endregion

    #region Helpful values

    public uint Tag
    {
        get => ConvertToTag(Name);
    }

    /// <summary>
    /// Converts a profile name string into an unsigned integer.
    /// </summary>
    public static uint ConvertToTag(string profileName)
    {
        return (uint)profileName.GetHashCode();
    }

    #endregion
}
