namespace ZalviTro.Augs.Locations
{
    /// <summary>
    /// Where a rule is set; adding the rule hands it to the service that instruments that place.
    /// </summary>
    interface Location
    {
        void AddAug(TriggerServices triggerServices, Aug aug);
    }
}
