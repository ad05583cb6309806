/*
 * Pairs a shared Int16 register with a use count that drops by one each time the register raises
 * LessInUse.
 */
using System;

namespace SyreLio.Tools.Model.ModbusConfiguration
{
    public class RegisterWraper
    {
        public RegisterWraper(InnerDataUnit<Int16> register)
        {
            Register = register;
            Register.LessInUse += new EventHandler(Register_LessInUse);
        }

        private void Register_LessInUse(object sender, EventArgs e)
        {
            this.CountInUse--;
        }

        public InnerDataUnit<Int16> Register { get; private set; }

        public int CountInUse { get; set; }
    }
}
