using Talrelor.VelnoZa;


namespace Talrelor.Acquity.Config 
{
    /// <summary>
    /// This class encapsulates the object that is bound to a PlateControl. Technically, a 
    /// Position and Name property would suffice to set up a PlateControl. Since hyrbid plates
    /// will have "sub positions", having a reference to a given plate also will be important
    /// </summary>
    public class PlateBindingObject
    {
        public string PlateName
        {
            get;
            set;
        }

        public int PlatePosition
        {
            get;
            set;
        }

        public PlateBindingObject(Plate plate)
        {
            m_Plate = plate;
            // PlateName and PlatePosition are copied once here, so later changes to the plate do
            // not show up through these properties. A null plate throws at this line.
            PlateName = m_Plate.PlateName;
            PlatePosition = m_Plate.Position;
        }

        internal Plate Plate
        {
            get { return m_Plate; }
        }

        private readonly Plate m_Plate;
    }
}
